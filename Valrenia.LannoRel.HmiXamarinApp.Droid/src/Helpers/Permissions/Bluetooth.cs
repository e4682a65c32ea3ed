/*
 * Declares the Bluetooth permission group. It requests BLUETOOTH_SCAN and BLUETOOTH_CONNECT
 * together and adds the rationale and denied dialogs through its interfaces.
 */
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers.Permissions.Interfaces;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Helpers.Permissions.Interfaces;
using MvvmCross.Localization;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Helpers.Permissions
{
    public sealed class Bluetooth : Xamarin.Essentials.Permissions.BasePlatformPermission, IRationalePermission, IDeniedPermission
    {
        /// <summary>
        /// Both are runtime permissions. PermissionsService checks this group only on API 31 (S)
        /// and later.
        /// </summary>
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions
            => new (string androidPermission, bool isRuntime)[]
            {
                (Android.Manifest.Permission.BluetoothScan, true),
                (Android.Manifest.Permission.BluetoothConnect, true)
            };
    }
}
