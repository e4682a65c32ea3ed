// Stands in for Android.OS.Build of Mono.Android: the platform version the host reports.
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Gingerbread = 9,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        S = 31,
        Tiramisu = 33
    }

    public static partial class Build
    {
        public static partial class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
        }
    }
}
