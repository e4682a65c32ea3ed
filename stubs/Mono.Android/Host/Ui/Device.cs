// Stands in for the phone's hardware and system switches the app asks about (location services, cameras), set by the host.
using System;

namespace AndroidHost.Ui
{
    public static class Device
    {
        /// <summary>
        /// Location services on; setting LOCATION_ENABLED=false turns them off.
        /// </summary>
        public static bool LocationEnabled { get; set; } =
            !string.Equals(Environment.GetEnvironmentVariable("LOCATION_ENABLED"), "false", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Cameras on the device; setting CAMERA_COUNT, default 1.
        /// </summary>
        public static int NumberOfCameras { get; set; } =
            int.TryParse(Environment.GetEnvironmentVariable("CAMERA_COUNT"), out var count) ? count : 1;
    }
}
