// Stands in for Xamarin.Essentials.Platform (Android): tracks the current activity and takes the permission results the activities hand in.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        private static readonly object gate = new object();
        private static readonly ActivityTracker tracker = new ActivityTracker();
        private static readonly Dictionary<int, Action<string[], Permission[]>> pendingRequests =
            new Dictionary<int, Action<string[], Permission[]>>();
        private static Application registeredWith;
        private static int lastRequestCode;

        /// <summary>
        /// The activity last created, started or resumed, while it is alive.
        /// </summary>
        public static Activity CurrentActivity => tracker.Current;

        internal static Context AppContext => Application.Context;

        /// <summary>
        /// Makes the activity current and follows the later ones through its Application's
        /// activity lifecycle callbacks (registered once per Application).
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
            var application = activity.Application;
            lock (gate)
            {
                if (application != null && registeredWith != application)
                {
                    registeredWith?.UnregisterActivityLifecycleCallbacks(tracker);
                    application.RegisterActivityLifecycleCallbacks(tracker);
                    registeredWith = application;
                }
            }
            tracker.Current = activity;
        }

        /// <summary>
        /// Completes the permission request of that code, if it is one of ours and still waiting.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            Action<string[], Permission[]> complete;
            lock (gate)
            {
                if (!pendingRequests.Remove(requestCode, out complete))
                {
                    return;
                }
            }
            complete(permissions ?? Array.Empty<string>(), grantResults ?? Array.Empty<Permission>());
        }

        /// <summary>
        /// Asks the current activity for the permissions; the answer comes back through
        /// OnRequestPermissionsResult.
        /// </summary>
        internal static void RequestPermissions(string[] permissions, Action<string[], Permission[]> complete)
        {
            var activity = CurrentActivity
                ?? throw new InvalidOperationException("No current activity: call Xamarin.Essentials.Platform.Init(activity, bundle) in the activity's OnCreate.");
            int requestCode;
            lock (gate)
            {
                // Request codes stay in the lower 16 bits, as FragmentActivity requires.
                lastRequestCode = lastRequestCode % 0xFFFF + 1;
                requestCode = lastRequestCode;
                pendingRequests[requestCode] = complete;
            }
            activity.RequestPermissions(permissions, requestCode);
        }

        /// <summary>
        /// Starts the intent on the current activity, or from the application as a new task.
        /// </summary>
        internal static void StartActivity(Intent intent)
        {
            var activity = CurrentActivity;
            if (activity != null)
            {
                activity.StartActivity(intent);
                return;
            }
            intent.AddFlags(ActivityFlags.NewTask);
            AppContext.StartActivity(intent);
        }

        private sealed class ActivityTracker : Java.Lang.Object, Application.IActivityLifecycleCallbacks
        {
            private WeakReference<Activity> current;

            public Activity Current
            {
                get { return current != null && current.TryGetTarget(out var activity) ? activity : null; }
                set { current = new WeakReference<Activity>(value); }
            }

            public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
            {
                Current = activity;
            }

            public void OnActivityStarted(Activity activity)
            {
                Current = activity;
            }

            public void OnActivityResumed(Activity activity)
            {
                Current = activity;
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
}
