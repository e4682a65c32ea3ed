// Stands in for the app's private data folder that Xamarin.Essentials keeps its files in: the host's data folder.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    internal static class HostData
    {
        /// <summary>
        /// ANDROID_HOST_DATA if set, else the same folder in the temp folder that the Android
        /// stand-in's Context uses.
        /// </summary>
        internal static string Dir =>
            Environment.GetEnvironmentVariable("ANDROID_HOST_DATA") is { Length: > 0 } dir
                ? dir
                : Path.Combine(Path.GetTempPath(), "android-host-data");
    }
}
