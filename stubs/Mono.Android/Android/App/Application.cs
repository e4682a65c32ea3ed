// Stands in for Android.App.Application of Mono.Android: the process-wide application context.
using System.Threading;
using Android.Content;

namespace Android.App
{
    public partial class Application : ContextWrapper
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
    }
}
