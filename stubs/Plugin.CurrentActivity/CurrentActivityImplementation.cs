// Stands in for Plugin.CurrentActivity's Android implementation: follows the activities through the Application's lifecycle callbacks.
using System;
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    internal sealed class CurrentActivityImplementation : Java.Lang.Object, ICurrentActivity, Application.IActivityLifecycleCallbacks
    {
        private readonly object gate = new object();
        private WeakReference<Activity> current;
        private Application registeredWith;

        public Activity Activity => current != null && current.TryGetTarget(out var activity) ? activity : null;

        /// <summary>
        /// Registers with the activity's Application once, however many activities call it.
        /// </summary>
        public void Init(Activity activity, Bundle bundle)
        {
            var application = activity.Application;
            lock (gate)
            {
                if (application != null && registeredWith != application)
                {
                    registeredWith?.UnregisterActivityLifecycleCallbacks(this);
                    application.RegisterActivityLifecycleCallbacks(this);
                    registeredWith = application;
                }
            }
            SetCurrent(activity);
        }

        private void SetCurrent(Activity activity)
        {
            current = new WeakReference<Activity>(activity);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            SetCurrent(activity);
        }

        public void OnActivityStarted(Activity activity)
        {
            SetCurrent(activity);
        }

        public void OnActivityResumed(Activity activity)
        {
            SetCurrent(activity);
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }
    }
}
