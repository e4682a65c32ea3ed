// Stands in for Android.Hardware.Camera of Mono.Android: the number of cameras the host's device has.
namespace Android.Hardware
{
    public partial class Camera : Java.Lang.Object
    {
        private Camera()
        {
        }

        public static int NumberOfCameras => AndroidHost.Ui.Device.NumberOfCameras;
    }
}
