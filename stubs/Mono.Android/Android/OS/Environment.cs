// Stands in for Android.OS.Environment and Android.OS.Debug of Mono.Android: the shared storage folders, under the host's data folder.
namespace Android.OS
{
    public static partial class Environment
    {
        public const string DirectoryDocuments = "Documents";
        public const string DirectoryDownloads = "Download";

        /// <summary>
        /// The device's shared storage: "external" in the host's data folder.
        /// </summary>
        public static Java.IO.File ExternalStorageDirectory =>
            new Java.IO.File(System.IO.Path.Combine(Android.Content.Context.HostDataDir, "external"));

        /// <summary>
        /// The public folder of that type; like Android, it is not created here.
        /// </summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(System.IO.Path.Combine(ExternalStorageDirectory.Path, type));
        }
    }

    public static partial class Debug
    {
    }
}
