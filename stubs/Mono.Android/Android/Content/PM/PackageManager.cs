// Stands in for Android.Content.PM of Mono.Android: the package manager's record of the app and the manifest enums the code names.
using System;
using AndroidHost.Ui;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1,
        Sensor = 4,
        SensorLandscape = 6,
        SensorPortrait = 7
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public partial class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public string VersionName { get; set; }

        public int VersionCode { get; set; }

        public long LongVersionCode { get; set; }
    }

    public partial class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Shared = new PackageManager();

        internal PackageManager()
        {
        }

        /// <summary>
        /// Only the app itself is installed on the host.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != AppPackage.PackageName)
            {
                throw new NameNotFoundException(packageName);
            }
            // The flags are ignored and only the name and version fields are filled;
            // LongVersionCode equals VersionCode, as on Android when the major version code is
            // zero.
            return new PackageInfo
            {
                PackageName = AppPackage.PackageName,
                VersionName = AppPackage.VersionName,
                VersionCode = AppPackage.VersionCode,
                LongVersionCode = AppPackage.VersionCode
            };
        }

        public partial class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name)
                : base(name)
            {
            }
        }
    }
}
