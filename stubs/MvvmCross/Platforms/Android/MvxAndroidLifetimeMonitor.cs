// Stands in for MvvmCross's Android lifetime monitor (MvxAndroidLifetimeMonitor / the default IMvxAndroidCurrentTopActivity, no type the app names): which activities live and which is on top.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;

namespace MvvmCross.Platforms.Android
{
    /// <summary>
    /// Follows every activity through the Application's activity lifecycle callbacks (registered
    /// once, by the setup's InitializeLifetimeMonitor). Activities are kept from their creation to
    /// their destruction, the one started or resumed last on top.
    /// </summary>
    internal sealed class MvxAndroidLifetimeMonitor : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        private static readonly object Gate = new object();
        private static MvxAndroidLifetimeMonitor _instance;

        private readonly List<Activity> _activities = new List<Activity>();

        private MvxAndroidLifetimeMonitor()
        {
        }

        /// <summary>Raised (on the UI thread) after an activity has resumed.</summary>
        public event EventHandler<Activity> ActivityResumed;

        /// <summary>The monitor, once the setup made it; null before.</summary>
        public static MvxAndroidLifetimeMonitor Instance
        {
            get
            {
                lock (Gate)
                {
                    return _instance;
                }
            }
        }

        /// <summary>Makes the monitor and registers it with the application, the first time only.</summary>
        public static MvxAndroidLifetimeMonitor EnsureRegistered(Application application)
        {
            lock (Gate)
            {
                if (_instance == null)
                {
                    _instance = new MvxAndroidLifetimeMonitor();
                    application.RegisterActivityLifecycleCallbacks(_instance);
                }

                return _instance;
            }
        }

        /// <summary>The living activities, the top one last.</summary>
        public IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (_activities)
                {
                    return _activities.Where(a => !a.IsActivityDead()).ToList();
                }
            }
        }

        public Activity TopActivity => Activities.LastOrDefault();

        public void OnActivityPreCreated(Activity activity, Bundle savedInstanceState)
        {
            MoveToTop(activity);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            MoveToTop(activity);
        }

        public void OnActivityStarted(Activity activity)
        {
            MoveToTop(activity);
        }

        public void OnActivityResumed(Activity activity)
        {
            MoveToTop(activity);
            ActivityResumed?.Invoke(this, activity);
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
            lock (_activities)
            {
                _activities.Remove(activity);
            }
        }

        private void MoveToTop(Activity activity)
        {
            lock (_activities)
            {
                _activities.Remove(activity);
                _activities.Add(activity);
            }
        }
    }

    /// <summary>
    /// The IMvxAndroidCurrentTopActivity the setup registers unless the app registers its own.
    /// </summary>
    internal sealed class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity => MvxAndroidLifetimeMonitor.Instance?.TopActivity;
    }
}
