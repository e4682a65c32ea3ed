// Stands in for MvvmCross.Platforms.Android.Core.MvxAndroidSetup (and MvxAndroidSetup<TApplication>) of MvvmCross: the Android start-up the app's Setup overrides.
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using MvvmCross.Base;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Core
{
    /// <summary>
    /// Initialize (run by MvxAndroidSetupSingleton.EnsureInitialized) first puts the Android
    /// services in place — this setup as IMvxAndroidGlobals, the lifetime monitor, the current top
    /// activity, the view model caches and the intent result sink (the last two only unless the
    /// app registers its own later, which then replace them) — and then runs MvxSetup's sequence:
    /// InitializeFirstChance, CreateApp and its Initialize, RegisterPresenter (unless the app
    /// already did), FillTargetFactories / FillValueConverters / FillBindingNames,
    /// InitializeLastChance.
    /// </summary>
    public abstract class MvxAndroidSetup : MvxSetup, IMvxAndroidGlobals
    {
        private Context _applicationContext;

        public Context ApplicationContext => _applicationContext ?? Application.Context;

        /// <summary>Called by the setup singleton before Initialize.</summary>
        internal void PlatformInitialize(Context applicationContext)
        {
            _applicationContext = applicationContext?.ApplicationContext ?? applicationContext;
        }

        public override void Initialize()
        {
            var ioc = Mvx.IoCProvider;
            ioc.RegisterSingleton<IMvxAndroidGlobals>(this);
            InitializeLifetimeMonitor();
            InitializeAndroidCurrentTopActivity();
            if (!ioc.CanResolve<IMvxSingleViewModelCache>())
            {
                ioc.RegisterSingleton<IMvxSingleViewModelCache>(new MvxSingleViewModelCache());
            }

            if (!ioc.CanResolve<IMvxMultipleViewModelCache>())
            {
                ioc.RegisterSingleton<IMvxMultipleViewModelCache>(new MvxMultipleViewModelCache());
            }

            if (!ioc.CanResolve<IMvxIntentResultSink>())
            {
                var sink = new MvxIntentResultSink();
                ioc.RegisterSingleton<IMvxIntentResultSink>(sink);
                ioc.RegisterSingleton<IMvxIntentResultSource>(sink);
            }

            base.Initialize();
        }

        /// <summary>
        /// The UI thread: the one running the setup when it has a SynchronizationContext (the
        /// activity's OnCreate), else the application's main thread context.
        /// </summary>
        protected override IMvxMainThreadAsyncDispatcher CreateMainThreadDispatcher()
        {
            return new MvxMainThreadAsyncDispatcher(SynchronizationContext.Current ?? Application.SynchronizationContext);
        }

        /// <summary>
        /// Starts following the activities (once per process; later calls do nothing).
        /// </summary>
        protected virtual void InitializeLifetimeMonitor()
        {
            if (ApplicationContext is Application application)
            {
                MvxAndroidLifetimeMonitor.EnsureRegistered(application);
            }
        }

        /// <summary>
        /// Registers the IMvxAndroidCurrentTopActivity: by default the lifetime monitor's top activity.
        /// </summary>
        protected virtual void InitializeAndroidCurrentTopActivity()
        {
            if (!Mvx.IoCProvider.CanResolve<IMvxAndroidCurrentTopActivity>())
            {
                Mvx.IoCProvider.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
            }
        }

        /// <summary>
        /// The presenter, registered both as IMvxAndroidViewPresenter and as the IMvxViewPresenter
        /// the navigation service uses (so the setup does not make a second one).
        /// </summary>
        protected override void RegisterPresenter()
        {
            var presenter = CreateViewPresenter();
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(presenter);
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            return new MvxAndroidViewPresenter(ViewAssemblies);
        }

        /// <summary>
        /// The Android widgets' targets (Text, Checked, Visible, Click ...); see MvxAndroidBindingBuilder.
        /// </summary>
        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);
            MvxAndroidBindingBuilder.FillTargetFactories(registry);
        }

        /// <summary>The default targets of the widgets (Button → Click, TextView → Text ...).</summary>
        protected override void FillBindingNames(IMvxBindingNameRegistry registry)
        {
            base.FillBindingNames(registry);
            MvxAndroidBindingBuilder.FillBindingNames(registry);
        }
    }

    public class MvxAndroidSetup<TApplication> : MvxAndroidSetup where TApplication : class, IMvxApplication, new()
    {
        protected override IMvxApplication CreateApp()
        {
            return new TApplication();
        }
    }
}
