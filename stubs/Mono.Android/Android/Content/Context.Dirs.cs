// Stands in for Context.FilesDir and Context.CacheDir of Mono.Android: folders under the host's data folder.
using System;
using System.IO;

namespace Android.Content
{
    public partial class Context
    {
        /// <summary>
        /// The app's data folder on the host: ANDROID_HOST_DATA if set, else one in the temp folder.
        /// </summary>
        private static string HostDataDir =>
            Environment.GetEnvironmentVariable("ANDROID_HOST_DATA") is { Length: > 0 } dir
                ? dir
                : System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-host-data");

        public virtual Java.IO.File FilesDir => AppDir("files");

        public virtual Java.IO.File CacheDir => AppDir("cache");

        private static Java.IO.File AppDir(string name)
        {
            var dir = System.IO.Path.Combine(HostDataDir, name);
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }
    }
}
