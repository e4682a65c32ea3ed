// Stands in for Android.App.Application of Mono.Android: the process-wide application context, its callbacks and the main thread's context.
using System.Threading;
using Android.Content;
using Android.OS;
using AndroidHost.Ui;

namespace Android.App
{
    public partial class Application : ContextWrapper, IComponentCallbacks2
    {
        private static Context context;
        private static SynchronizationContext synchronizationContext;

        /// <summary>
        /// The application context. The host sets it when it creates the app's Application;
        /// until then a plain Application is used.
        /// </summary>
        public static Context Context
        {
            get { return context ??= new Application(); }
            set { context = value; }
        }

        /// <summary>
        /// The main thread's context; the host sets it, otherwise callbacks are posted to the pool.
        /// </summary>
        public static SynchronizationContext SynchronizationContext
        {
            get { return synchronizationContext ??= new SynchronizationContext(); }
            set { synchronizationContext = value; }
        }

        public virtual void OnCreate()
        {
        }

        public virtual void OnTrimMemory(TrimMemory level)
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            ActivityManager.AddLifecycleCallbacks(callback);
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            ActivityManager.RemoveLifecycleCallbacks(callback);
        }

        /// <summary>
        /// Told of every activity's lifecycle steps; the Pre and Post steps have empty defaults.
        /// </summary>
        public partial interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);

            void OnActivityStarted(Activity activity);

            void OnActivityResumed(Activity activity);

            void OnActivityPaused(Activity activity);

            void OnActivityStopped(Activity activity);

            void OnActivityDestroyed(Activity activity);

            void OnActivityPreCreated(Activity activity, Bundle savedInstanceState)
            {
            }

            void OnActivityPostCreated(Activity activity, Bundle savedInstanceState)
            {
            }

            void OnActivityPreStarted(Activity activity)
            {
            }

            void OnActivityPostStarted(Activity activity)
            {
            }

            void OnActivityPreResumed(Activity activity)
            {
            }

            void OnActivityPostResumed(Activity activity)
            {
            }

            void OnActivityPrePaused(Activity activity)
            {
            }

            void OnActivityPostPaused(Activity activity)
            {
            }

            void OnActivityPreStopped(Activity activity)
            {
            }

            void OnActivityPostStopped(Activity activity)
            {
            }

            void OnActivityPreDestroyed(Activity activity)
            {
            }

            void OnActivityPostDestroyed(Activity activity)
            {
            }
        }
    }
}
