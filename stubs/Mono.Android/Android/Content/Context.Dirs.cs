// Stands in for Context.FilesDir, CacheDir and ExternalCacheDir of Mono.Android: folders under the host's data folder.
using System;
using System.IO;

namespace Android.Content
{
    public partial class Context
    {
        /// <summary>
        /// The app's data folder on the host: ANDROID_HOST_DATA if set, else one in the temp folder.
        /// </summary>
        internal static string HostDataDir =>
            Environment.GetEnvironmentVariable("ANDROID_HOST_DATA") is { Length: > 0 } dir
                ? dir
                : System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-host-data");

        public virtual Java.IO.File FilesDir => AppDir("files");

        public virtual Java.IO.File CacheDir => AppDir("cache");

        /// <summary>
        /// The app's cache on shared storage.
        /// </summary>
        public virtual Java.IO.File ExternalCacheDir => AppDir(System.IO.Path.Combine("external", "Android", "data", "cache"));

        private static Java.IO.File AppDir(string name)
        {
            var dir = System.IO.Path.Combine(HostDataDir, name);
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }
    }
}
