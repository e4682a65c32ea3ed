// Stand-in for Xamarin.Essentials (the Android host's device API): the served package throws off-device.
// Values come from the host's settings (environment variables), with an Android device as default.
using System;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string name;

        private DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static DevicePlatform Create(string name) => new DevicePlatform(name);

        public bool Equals(DevicePlatform other) => string.Equals(name, other.name);
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        private readonly string name;

        private DeviceIdiom(string name) => this.name = name;

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        /// <summary>
        /// The idiom of that name; names differing only in case are the same idiom.
        /// </summary>
        public static DeviceIdiom Create(string name) => new DeviceIdiom(name?.Trim().ToLowerInvariant() switch
        {
            "phone" => "Phone",
            "tablet" => "Tablet",
            "desktop" => "Desktop",
            "tv" => "TV",
            "watch" => "Watch",
            _ => name,
        });

        public bool Equals(DeviceIdiom other) => string.Equals(name, other.name);
        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? string.Empty;

        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);
        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        internal static string Setting(string name, string fallback) =>
            Environment.GetEnvironmentVariable(name) is { Length: > 0 } value ? value : fallback;

        /// <summary>
        /// On a device, Xamarin.Essentials reads the manufacturer, name and version from the
        /// Android build. This stub instead takes them from environment variables and falls back to
        /// fixed values: Host, the machine name and 10. Platform can likewise be set to a value
        /// other than Android.
        /// </summary>
        public static string Manufacturer => Setting("DEVICE_MANUFACTURER", "Host");
        public static string Name => Setting("DEVICE_NAME", Environment.MachineName);
        public static string VersionString => Setting("DEVICE_VERSION", "10");
        public static DevicePlatform Platform => DevicePlatform.Create(Setting("DEVICE_PLATFORM", "Android"));

        /// <summary>
        /// Setting DEVICE_IDIOM (Phone, Tablet, Desktop, TV, Watch or another name); a phone by default.
        /// </summary>
        public static DeviceIdiom Idiom => DeviceIdiom.Create(Setting("DEVICE_IDIOM", "Phone"));
    }
}
