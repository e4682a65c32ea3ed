using System.Threading.Tasks;
using MvvmCross;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Helpers
{
    /// <summary>
    /// The permission checks of the app's permissions service, for code that has no service at
    /// hand.
    /// </summary>
    public static class PermissionUtils
    {
        private static IPermissionsService Service => Mvx.IoCProvider.Resolve<IPermissionsService>();

        /// <summary>
        /// Whether Bluetooth may be used. With checkPermissionOnly the user is not asked; only the
        /// current grant is reported.
        /// </summary>
        public static Task<bool> IsBluetoothAllowed(bool checkPermissionOnly = false)
        {
            return Service.IsBluetoothAllowed(askUser: !checkPermissionOnly);
        }

        public static Task<bool> IsStorageAccessible()
        {
            return Service.IsStorageAccessible();
        }
    }
}
