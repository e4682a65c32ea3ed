/*
 * Base for the app's activities. It resolves the IApplication service and initializes
 * Xamarin.Essentials for the activity. It forwards permission results to Essentials. It stops the
 * discovery manager's system timer on each pause and starts it again on each resume.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Controls;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.SensorLandscape)]
    public class BaseActivity<T> : MvxActivity<T> where T : MvxViewModel
    {
        protected IApplication _application;

        protected ProgressIndicator ProgressIndicator { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Resolved ahead of base.OnCreate, so it is already available during the base creation
            // steps.
            _application = Mvx.IoCProvider.Resolve<IApplication>();
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Essentials needs these results to complete the permission requests it started.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnPause()
        {
            Mvx.IoCProvider.Resolve<ICommonDiscoveryManager>().StopSysTimer();
            base.OnPause();
        }

        protected override void OnResume()
        {
            Mvx.IoCProvider.Resolve<ICommonDiscoveryManager>().StartSysTimer();
            base.OnResume();

        }
    }
}
