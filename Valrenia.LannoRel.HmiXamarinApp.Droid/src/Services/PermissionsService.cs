/*
 * Checks and requests Android runtime permissions step by step. It first reads the status. If
 * askUser is set, it then requests the permission and can show a rationale and request again. As a
 * last step it offers the app's settings page. The public methods only choose the permission type
 * and whether to prompt, and all of them funnel into IsPermissionAccessible.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Content;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers.Permissions.Interfaces;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Helpers.Permissions;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Helpers.Permissions.Interfaces;
using MvvmCross;
using MvvmCross.Navigation;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Services
{
    public sealed class PermissionsService : IPermissionsService
    {
        private readonly IMvxNavigationService _navigationService;

        public PermissionsService(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Storage, camera and photos checks always prompt the user when needed.
        /// </summary>
        public async Task<bool> IsStorageAccessible()
            => await IsPermissionAccessible<ReadAndWriteStorage>(true);

        public async Task<bool> IsLocationAccessible(bool askUser) 
            => await IsPermissionAccessible<LocationWhenInUse>(askUser);

        /// <summary>
        /// Below Android 12 (S), the short-circuit returns true without any check, because the
        /// runtime Bluetooth permissions do not exist there.
        /// </summary>
        public async Task<bool> IsBluetoothAllowed(bool askUser)
            => Build.VERSION.SdkInt < BuildVersionCodes.S || await IsPermissionAccessible<Bluetooth>(askUser);

        public async Task<bool> IsCameraAccessible()
            => await IsPermissionAccessible<Camera>(true);

        public async Task<bool> IsPhotosAndCameraAccessible()
            => await IsPermissionAccessible<PhotosAndCamera>(true);

        /// <summary>
        /// The new() constraint lets it create a fresh instance to show the dialogs from the
        /// permission's interfaces.
        /// </summary>
        private async Task<bool> IsPermissionAccessible<TPermission>(bool askUser) where TPermission : Xamarin.Essentials.Permissions.BasePlatformPermission, IRationalePermission, IDeniedPermission, new()
        {
            bool isPermissionAccessible = false;

            // Essentials permission requests must run on the main thread. The lambda writes its
            // outcome into the captured local, and awaiting this waits for the whole sequence.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                isPermissionAccessible = await Xamarin.Essentials.Permissions.CheckStatusAsync<TPermission>() == PermissionStatus.Granted;
                // With askUser false, the current status is returned without any prompt.
                if (isPermissionAccessible || !askUser)
                {
                    return;
                }

                isPermissionAccessible = await Xamarin.Essentials.Permissions.RequestAsync<TPermission>() == PermissionStatus.Granted;
                if (isPermissionAccessible)
                {
                    return;
                }

                // If this block fires a window with rationale (an understandable explanation) is shown to users and asks to give permission
                if (Xamarin.Essentials.Permissions.ShouldShowRationale<TPermission>())
                {
                    // If the user declines the rationale dialog, this returns false without
                    // offering the settings page.
                    bool shouldAsk = await new TPermission().ReaskPermissionWithRationale(_navigationService);
                    if (!shouldAsk)
                    {
                        return;
                    }

                    isPermissionAccessible = await Xamarin.Essentials.Permissions.RequestAsync<TPermission>() == PermissionStatus.Granted;
                    if (isPermissionAccessible)
                    {
                        return;
                    }
                }

                // Reached when no rationale was due, for example after a permanent denial, or when
                // the request after the rationale was still denied.
                isPermissionAccessible = await ReaskPermissionBecauseOfInaccessibility<TPermission>();
            });

            return isPermissionAccessible;
        }

        private async Task<bool> ReaskPermissionBecauseOfInaccessibility<TPermission>() where TPermission : Xamarin.Essentials.Permissions.BasePlatformPermission, IDeniedPermission, new()
        {
            // Shows the "feature not available" dialog and asks whether to go to the settings.
            bool shouldAskByGoingIntoSettings = await new TPermission().ShowInaccessibleFunctionalityDialogAndAskForEnablePermission(_navigationService);
            if (shouldAskByGoingIntoSettings)
            {
                if (Build.VERSION.SdkInt < BuildVersionCodes.Q) // the Permission for the Bluetooth LE can not be accepted by starting the settings on API < 29
                {
                    bool askSuccessful = await Xamarin.Essentials.Permissions.RequestAsync<TPermission>() == PermissionStatus.Granted;
                    if (askSuccessful)
                    {
                        return true;
                    }
                }

                // Returns false even if the user later grants access in the settings, so callers
                // must check again afterwards.
                OpenSettings<TPermission>();
            }

            return false;
        }

        /// <summary>
        /// Opens the system page for this app's details so the user can change its permissions by
        /// hand.
        /// </summary>
        internal static void OpenSettings<TPermission>() where TPermission : Xamarin.Essentials.Permissions.BasePlatformPermission, IDeniedPermission, new ()
        {
            // Gingerbread is API 9. Older devices have no application-details settings action and
            // use the InstalledAppDetails component with package extras instead.
            bool isLowApiVersion = Build.VERSION.SdkInt < BuildVersionCodes.Gingerbread;

            var intent = new Intent();
            // NewTask lets the settings screen start as its own task.
            intent.AddFlags(ActivityFlags.NewTask);
            intent.SetAction(isLowApiVersion ? Intent.ActionView : Android.Provider.Settings.ActionApplicationDetailsSettings);
            string packageName = AppInfo.PackageName;

            if (!isLowApiVersion)
            {
                var uri = Android.Net.Uri.FromParts("package", packageName, null);
                intent.SetData(uri);
            }
            else
            {
                intent.SetClassName("com.android.settings", "com.android.settings.InstalledAppDetails");
                intent.PutExtra("com.android.settings.ApplicationPkgName", packageName);
                intent.PutExtra("pkg", packageName);
            }

            // The intent is started only if the current view is an Activity; otherwise nothing
            // opens.
            var currentView = Mvx.IoCProvider.Resolve<ICurrentObjectsService>().CurrentView;
            if (currentView is Android.App.Activity activity)
                activity.StartActivity(intent);
        }
    }
}
