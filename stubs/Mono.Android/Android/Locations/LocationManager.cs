// Stands in for Android.Locations.LocationManager of Mono.Android: whether location services are on, as the host's device says.
using AndroidHost.Ui;

namespace Android.Locations
{
    public partial class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string PassiveProvider = "passive";

        internal LocationManager()
        {
        }

        public bool IsLocationEnabled => Device.LocationEnabled;

        public bool IsProviderEnabled(string provider)
        {
            return Device.LocationEnabled && (provider == GpsProvider || provider == NetworkProvider || provider == PassiveProvider);
        }
    }
}
