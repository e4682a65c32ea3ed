// Stands in for ZXing.Mobile.MobileBarcodeScanner of ZXing.Net.Mobile: only its Android initialisation, which is recorded.
using Android.App;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        /// <summary>
        /// Stand-in extension point for the host: the Application given to Initialize, null before.
        /// </summary>
        public static Application InitializedWith { get; private set; }

        public static void Initialize(Application app)
        {
            InitializedWith = app;
        }
    }
}
