using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Localization;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.UIMethods;
using Valrenia.LannoRel.HmiXamarinApp.Core.Migrations;
using Valrenia.LannoRel.HmiXamarinApp.Core.Repositories;
using Valrenia.LannoRel.HmiXamarinApp.Core.Resources;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;

namespace Valrenia.LannoRel.HmiXamarinApp.Core
{
    /// <summary>
    /// Starts the app's services before the MvvmCross application exists and follows the app
    /// through its lifecycle. The platform derives from it to add its own implementations.
    /// </summary>
    public abstract class Bootstrap
    {
        protected IMvxIoCProvider Container => Mvx.IoCProvider;

        /// <summary>
        /// Registers the shared services and then the platform's. All registrations are made before
        /// the returned task, so they are in place as soon as Init returns. A platform registration
        /// replaces a shared one for the same type.
        /// </summary>
        public Task Init()
        {
            var container = Container;
            RegisterCoreServices(container);
            RegisterPlatformSpecific(container);
            LannorelLogger.Instance.Debug("Bootstrap: services registered");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Registers the platform's implementations of the shared service interfaces.
        /// </summary>
        protected abstract void RegisterPlatformSpecific(IMvxIoCProvider container);

        /// <summary>
        /// Creates the JS bridge engine and gives it the shared route handlers, so page messages to
        /// their routes reach them.
        /// </summary>
        public void InitJSBridgeEngine()
        {
            var engine = Container.Resolve<JSBridgeEngine>();
            engine.RegisterRouteHandler(Container.Resolve<UICommonMethods>());
            engine.RegisterRouteHandler(Container.IoCConstruct<ScreenMethods>());
            engine.RegisterRouteHandler(Container.IoCConstruct<PrinterAndInformationMethods>());
        }

        /// <summary>
        /// Back in the foreground, a data synchronisation paused in the background carries on.
        /// </summary>
        public Task Resume()
        {
            LannorelLogger.Instance.Debug("Bootstrap: app resumed");
            return Container.TryResolve<IDataSynchronizationService>(out var dataSynchronizationService)
                ? dataSynchronizationService.SynchResume()
                : Task.CompletedTask;
        }

        public Task Pause()
        {
            LannorelLogger.Instance.Debug("Bootstrap: app paused");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Stops the printer discovery of the HMI application.
        /// </summary>
        public Task Stop()
        {
            if (Container.TryResolve<IHMIApplication>(out var hmiApplication))
            {
                hmiApplication.DiscoveryManager?.StopDiscovery();
            }

            LannorelLogger.Instance.Debug("Bootstrap: app stopped");
            return Task.CompletedTask;
        }

        private static void RegisterCoreServices(IMvxIoCProvider container)
        {
            container.RegisterSingleton<IMvxTextProvider>(new JsonTextProvider());

            container.RegisterType<IDatabase, SQLiteDatabase>();
            container.LazyConstructAndRegisterSingleton<MigrationsManager, MigrationsManager>();
            container.LazyConstructAndRegisterSingleton<IDataSynchronizationService, DataSynchronizationService>();
            container.LazyConstructAndRegisterSingleton<JSBridgeEngine, JSBridgeEngine>();
            container.LazyConstructAndRegisterSingleton<UICommonMethods, UICommonMethods>();
        }
    }
}
