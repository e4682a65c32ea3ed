// Stand-in for Xamarin.Essentials.VersionTracking: the app's version is its package's (the manifest's); the versions launched are kept in Preferences.
using System.Collections.Generic;
using System.Linq;
using Android.Content.PM;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        private const string VersionsKey = "VersionTracking.Versions";
        private static readonly object gate = new object();
        private static string trackedDir;
        private static bool firstLaunchEver;

        private static PackageInfo App =>
            Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0);

        public static string CurrentVersion => DeviceInfo.Setting("APP_VERSION", App.VersionName);
        public static string CurrentBuild => DeviceInfo.Setting("APP_BUILD", App.VersionCode.ToString());

        /// <summary>
        /// True for the whole run in which the app started with no version recorded in its data.
        /// </summary>
        public static bool IsFirstLaunchEver
        {
            get
            {
                Track();
                return firstLaunchEver;
            }
        }

        /// <summary>
        /// Once a run (and again when the host data folder changes): reads the versions launched
        /// before and adds the current one.
        /// </summary>
        private static void Track()
        {
            lock (gate)
            {
                var dir = HostData.Dir;
                if (trackedDir == dir)
                {
                    return;
                }
                var stored = Preferences.Get(VersionsKey, (string)null);
                var versions = stored?.Split('|').ToList() ?? new List<string>();
                firstLaunchEver = stored == null;
                if (!versions.Contains(CurrentVersion))
                {
                    versions.Add(CurrentVersion);
                    Preferences.Set(VersionsKey, string.Join("|", versions));
                }
                trackedDir = dir;
            }
        }
    }
}
