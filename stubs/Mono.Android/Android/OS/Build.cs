// Stands in for Android.OS.Build of Mono.Android: the platform version the host reports.
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Gingerbread = 9,
        N = 24,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        SV2 = 32,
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
