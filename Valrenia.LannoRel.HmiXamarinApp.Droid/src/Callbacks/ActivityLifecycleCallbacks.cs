/*
 * Listens to every activity lifecycle stage but acts only on resume. When an activity resumes
 * while the core application service reports being in the background, it calls Resume, undoing the
 * Suspend that LifecycleCallbacks issues when the UI is hidden. The remaining callbacks are empty
 * implementations the interface requires.
 */
using System;
using Android.App;
using Android.OS;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using MvvmCross;
using MvvmCross.Platforms.Android;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Callbacks
{
    /// <summary>
    /// Inherits Java.Lang.Object so the instance has a Java peer and can be handed to Android as an
    /// activity lifecycle callback.
    /// </summary>
    public class ActivityLifecycleCallbacks : Java.Lang.Object, Android.App.Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Creation, pause and stop are not acted on; only resumption matters for the suspend and
        /// resume pairing.
        /// </summary>
        public void OnActivityCreated(Android.App.Activity activity, Bundle savedInstanceState)
        {
        }

        public void OnActivityDestroyed(Android.App.Activity activity)
        {
        }

        public void OnActivityPaused(Android.App.Activity activity)
        {
        }

        public void OnActivityPostCreated(Android.App.Activity activity, Bundle savedInstanceState)
        {
        }

        public void OnActivityPostDestroyed(Android.App.Activity activity)
        {
        }

        public void OnActivityPostPaused(Android.App.Activity activity)
        {
        }

        public void OnActivityPostResumed(Android.App.Activity activity)
        {
        }

        public void OnActivityPostSaveInstanceState(Android.App.Activity activity, Bundle outState)
        {
        }

        public void OnActivityPostStarted(Android.App.Activity activity)
        {
        }

        public void OnActivityPostStopped(Android.App.Activity activity)
        {
        }

        public void OnActivityPreCreated(Android.App.Activity activity, Bundle savedInstanceState)
        {
        }

        public void OnActivityPreDestroyed(Android.App.Activity activity)
        {
        }

        public void OnActivityPrePaused(Android.App.Activity activity)
        {
        }

        public void OnActivityPreResumed(Android.App.Activity activity)
        {
        }

        public void OnActivityPreSaveInstanceState(Android.App.Activity activity, Bundle outState)
        {
        }

        public void OnActivityPreStarted(Android.App.Activity activity)
        {
        }

        public void OnActivityPreStopped(Android.App.Activity activity)
        {
        }

        public void OnActivityResumed(Android.App.Activity activity)
        {
            // TryResolve returns false instead of throwing when IApplication is not registered.
            // The IsInBackground check keeps Resume from running on every activity switch while
            // the app is already in the foreground.
            if (Mvx.IoCProvider.TryResolve<IApplication>(out IApplication core) && core.IsInBackground)
            {
                core.Resume();
            }
        }

        public void OnActivitySaveInstanceState(Android.App.Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Android.App.Activity activity)
        {
        }

        public void OnActivityStopped(Android.App.Activity activity)
        {
        }
    }
}
