/*
 * Declares the storage permission group. From Android 13 (API 33) it requests READ_MEDIA_IMAGES;
 * below that it requests READ_EXTERNAL_STORAGE and WRITE_EXTERNAL_STORAGE.
 */
using Android.OS;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers.Permissions.Interfaces;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Helpers.Permissions.Interfaces;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Helpers.Permissions
{
    public sealed class ReadAndWriteStorage : Xamarin.Essentials.Permissions.BasePlatformPermission, IRationalePermission, IDeniedPermission
    {
        /// <summary>
        /// Evaluated per read, so the version-dependent list is rebuilt on every check or request.
        /// </summary>
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions => GetPermissions();

        private (string androidPermission, bool isRuntime)[] GetPermissions()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                return new(string androidPermission, bool isRuntime)[]
                {
                    (Android.Manifest.Permission.ReadMediaImages, true)
                };
            }
            else
            {
                return new (string androidPermission, bool isRuntime)[]
                {
                    (Android.Manifest.Permission.ReadExternalStorage, true),
                    (Android.Manifest.Permission.WriteExternalStorage, true),
                };
            }
        }
    }
}
