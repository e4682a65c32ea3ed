/*
 * Declares the permission group for taking or choosing photos. On Android 13 (Tiramisu, API 33)
 * and later it asks only for CAMERA. On earlier versions it asks for READ_EXTERNAL_STORAGE and
 * WRITE_EXTERNAL_STORAGE as well.
 */
using Android.OS;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers.Permissions.Interfaces;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Helpers.Permissions.Interfaces;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Helpers.Permissions
{
    public sealed class PhotosAndCamera : Xamarin.Essentials.Permissions.BasePlatformPermission, IRationalePermission, IDeniedPermission
    {
        /// <summary>
        /// Worked out on each read, so the SDK check runs every time Essentials asks for the list.
        /// </summary>
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions => GetPermissions();

        private (string androidPermission, bool isRuntime)[] GetPermissions()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                return new(string androidPermission, bool isRuntime)[]
                {
                    (Android.Manifest.Permission.Camera, true)
                };
            }
            else
            {
                return new (string androidPermission, bool isRuntime)[]
                {
                    (Android.Manifest.Permission.ReadExternalStorage, true),
                    (Android.Manifest.Permission.WriteExternalStorage, true),
                    (Android.Manifest.Permission.Camera, true)
                };
            }
        }
    }
}
