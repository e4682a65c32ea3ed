// Stands in for MvvmCross.Core.MvxSetup of MvvmCross: the start-up sequence a platform setup overrides.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using MvvmCross.Base;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Core
{
    public abstract class MvxSetup
    {
        private IMvxApplication _application;

        /// <summary>
        /// Runs the whole start-up, in this order:
        /// 1. the main-thread dispatcher (CreateMainThreadDispatcher) and the framework's services
        ///    (view model loader, navigation service, plugins such as the messenger), all made on
        ///    first use;
        /// 2. InitializeFirstChance;
        /// 3. CreateApp, registered as IMvxApplication, then its Initialize;
        /// 4. RegisterPresenter, unless an IMvxViewPresenter is registered by then;
        /// 5. the binding registries: FillTargetFactories, FillValueConverters, FillBindingNames;
        /// 6. InitializeLastChance.
        /// </summary>
        public virtual void Initialize()
        {
            var ioc = Mvx.IoCProvider;
            ioc.RegisterSingleton(CreateMainThreadDispatcher());
            ioc.LazyConstructAndRegisterSingleton<IMvxViewModelLoader, MvxViewModelLoader>();
            ioc.LazyConstructAndRegisterSingleton<IMvxNavigationService>(
                () => new MvxNavigationService(null, ioc.Resolve<IMvxViewModelLoader>()));
            LoadPlugins();

            InitializeFirstChance();

            _application = CreateApp();
            ioc.RegisterSingleton(_application);
            _application.Initialize();

            if (!ioc.CanResolve<IMvxViewPresenter>())
            {
                RegisterPresenter();
            }

            var targetFactories = new MvxTargetBindingFactoryRegistry();
            FillTargetFactories(targetFactories);
            ioc.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(targetFactories);
            ioc.RegisterSingleton<IMvxTargetBindingFactory>(targetFactories);

            var converters = new MvxValueConverterRegistry();
            FillValueConverters(converters);
            ioc.RegisterSingleton<IMvxValueConverterRegistry>(converters);
            ioc.RegisterSingleton<IMvxValueConverterLookup>(converters);

            var bindingNames = new MvxBindingNameRegistry();
            FillBindingNames(bindingNames);
            ioc.RegisterSingleton<IMvxBindingNameRegistry>(bindingNames);
            ioc.RegisterSingleton<IMvxBindingNameLookup>(bindingNames);

            InitializeLastChance();
        }

        /// <summary>
        /// The assemblies holding the views (and the app's value converters): the setup's own.
        /// </summary>
        protected virtual IEnumerable<Assembly> ViewAssemblies => new[] { GetType().Assembly };

        /// <summary>The view assemblies and the app's assembly.</summary>
        protected virtual IEnumerable<Assembly> ValueConverterAssemblies =>
            ViewAssemblies.Append(_application.GetType().Assembly).Distinct();

        /// <summary>
        /// By default the thread running the setup is the main thread (through its current
        /// SynchronizationContext).
        /// </summary>
        protected virtual IMvxMainThreadAsyncDispatcher CreateMainThreadDispatcher()
        {
            return new MvxMainThreadAsyncDispatcher(SynchronizationContext.Current);
        }

        protected virtual void LoadPlugins()
        {
            new Plugin.Messenger.Plugin().Load();
        }

        protected virtual void InitializeFirstChance()
        {
        }

        protected abstract IMvxApplication CreateApp();

        protected abstract IMvxViewPresenter CreateViewPresenter();

        protected virtual void RegisterPresenter()
        {
            Mvx.IoCProvider.RegisterSingleton(CreateViewPresenter());
        }

        /// <summary>Custom target bindings; they win over the reflection-made ones.</summary>
        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
        }

        /// <summary>By default the converters found in ValueConverterAssemblies.</summary>
        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            registry.AddOrOverwriteFrom(ValueConverterAssemblies);
        }

        /// <summary>The target names used when a fluent binding names none (e.g. Button → Click).</summary>
        protected virtual void FillBindingNames(IMvxBindingNameRegistry registry)
        {
        }

        protected virtual void InitializeLastChance()
        {
        }
    }
}
