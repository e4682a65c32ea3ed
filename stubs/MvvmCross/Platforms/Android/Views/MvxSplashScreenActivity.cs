// Stands in for MvvmCross.Platforms.Android.Views.MvxSplashScreenActivity (and MvxSplashScreenActivity<TSetup, TApplication>) of MvvmCross: the launcher that runs the setup and starts the app.
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>
    /// OnCreate runs the setup (MvxActivity.OnCreate makes sure of it) and shows the splash layout;
    /// once OnCreate (with the subclass's code after base.OnCreate) is done, RunAppStartAsync runs
    /// on the UI thread. An exception it throws reaches the UI thread's unhandled-exception path.
    /// </summary>
    public class MvxSplashScreenActivity : MvxActivity
    {
        protected const int NoContent = 0;

        private readonly int _resourceId;

        protected MvxSplashScreenActivity(int resourceId = NoContent)
        {
            _resourceId = resourceId;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (_resourceId != NoContent)
            {
                SetContentView(_resourceId);
            }

            var uiContext = SynchronizationContext.Current ?? Application.SynchronizationContext;
            uiContext.Post(_ => StartApp(bundle), null);
        }

        /// <summary>
        /// Starts the registered IMvxAppStart (its first view model), once per process; launched again
        /// while the app runs (an intent for it), the splash closes and the app's screens show again.
        /// </summary>
        protected virtual async Task RunAppStartAsync(Bundle bundle)
        {
            if (!Mvx.IoCProvider.TryResolve<IMvxAppStart>(out var appStart))
            {
                MvxLog.Warning("No IMvxAppStart is registered (the App's Initialize calls RegisterAppStart); nothing to start");
                return;
            }

            if (appStart.IsStarted)
            {
                Finish();
                return;
            }

            await appStart.StartAsync();
        }

        private async void StartApp(Bundle bundle)
        {
            await RunAppStartAsync(bundle);
        }
    }

    public class MvxSplashScreenActivity<TSetup, TApplication> : MvxSplashScreenActivity
        where TSetup : MvxAndroidSetup<TApplication>, new()
        where TApplication : class, IMvxApplication, new()
    {
        protected MvxSplashScreenActivity(int resourceId = NoContent)
            : base(resourceId)
        {
            MvxAndroidSetupSingleton.RegisterSetupType(typeof(TSetup));
        }
    }
}
