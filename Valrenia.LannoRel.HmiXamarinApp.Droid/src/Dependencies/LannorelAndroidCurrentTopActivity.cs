/*
 * Gives MvvmCross the current foreground activity from Xamarin.Essentials
 * Platform.CurrentActivity. It returns null when that activity is dead or is an MvvmCross splash
 * screen.
 */
using Android.App;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Dependencies
{
    public class LannorelAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        /// <summary>
        /// Worked out again on every read, so callers get the activity that is current at that
        /// moment.
        /// </summary>
        public Activity Activity => GetActivity();

        private Activity GetActivity()
        {
            var activity = Platform.CurrentActivity;

            return activity.IsActivityDead() || activity.GetType() == typeof(MvxSplashScreenActivity) || activity.GetType() == typeof(MvxSplashScreenActivity<,>)
                ? null
                : activity;
        }
    }
}
