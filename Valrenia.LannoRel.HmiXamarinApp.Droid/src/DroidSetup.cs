/*
 * Sets up the Android side of an MvvmCross app. InitializePlatformServices sets the SQLite
 * provider, starts App Center analytics and crash reporting, fills the IoC container with Android
 * implementations of core service interfaces, and then awaits Start on the registered
 * IApplication. InitializeLastChance sets up file logging and global exception hooks, starts the
 * JS bridge engine, and extracts default data when the synchronization service reports that it is
 * not ready. FillTargetFactories adds custom binding targets for views. Both async void overrides
 * return to their caller at their first await, so framework setup goes on while Start,
 * InitJSBrindgeEngine or ExtractData are still running.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content.Res;
using Android.Runtime;
using Valrenia.LannoRel.HmiXamarinApp.Core;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers;
using Valrenia.LannoRel.HmiXamarinApp.Core.Server.Models;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Dependencies;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Helpers;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Presentation.Presentation;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Services;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using MvvmCross;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.IoC;
using MvvmCross.Plugin.File;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using Android.Widget;
using Android.Views;
using MvvmCross.Binding.Bindings.Target;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Bindings;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Views;
using Midarel.Core;
using Midarel.Xamarin.Droid.Services;
using LanroTor.Droid.Dependencies;
using Valrenia.POVX.Logs;
using SQLitePCL;
using Android.OS;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services.Catalog;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid
{
	public class DroidSetup : MvxAppCompatSetup<App>
	{
	    private IMvxIoCProvider _container;
        /// <summary>
        /// Looked up again on each read, so the lambda passed to UserDialogs gets whichever
        /// activity is on top when a dialog is shown, not one captured during setup.
        /// </summary>
        static Activity _context => Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;

        [Obsolete]
        protected override async void InitializePlatformServices()
	    {

	        // The provider has to be set before any SQLite connection is opened; it selects the
	        // bundled e_sqlite3 native library.
	        SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());

	        AppCenter.Start("<APPCENTER_APP_SECRET>",
	            typeof(Analytics), typeof(Crashes));

            _container = Mvx.IoCProvider.Resolve<IMvxIoCProvider>();

            // Registered under the IOHelper base type, so code that resolves IOHelper receives
            // this Android subclass.
            _container.RegisterSingleton(new IOHelperDroid() as IOHelper);

            this.InitializeLifetimeMonitor();
            InitializeAndroidCurrentTopActivity();
	        RegisterPresenter();

	        _container.RegisterSingleton<IMvxAndroidGlobals>(this);

	        // A single instance is registered under both interfaces, so results posted through the
	        // sink reach whoever listens on the source.
	        var mvxIntentResultSink = new MvxIntentResultSink();
	        
	        _container.RegisterSingleton<IMvxIntentResultSink>(mvxIntentResultSink);
	        _container.RegisterSingleton<IMvxIntentResultSource>(mvxIntentResultSink);

	        // The factory runs on every resolve, so each consumer gets its own bitmap factory.
	        _container.RegisterType<IAbstractBitmapFactory>(() =>
	        {
	            return new DroidBitmapFactory();
	        });
	        _container.RegisterType<IPdfService, PdfService>();
            _container.RegisterType<INotificator, DroidNotificator>();
            _container.RegisterType<ISnackBarService, DroidSnackBar>();
	        _container.RegisterType<IFirebaseLogger, AndroidFirebaseLogger>();
	        _container.RegisterType<ISettingsApplicationService, SettingsApplicationAndroidService>();
	        _container.RegisterType<ISettingsApplicationService, SettingsApplicationAndroidService>();
	        _container.RegisterType<IPermissionsService, PermissionsService>();

	        // The view model caches are singletons, so every resolve shares the same cache state.
	        var singleViewModelCache = new MvxSingleViewModelCache();
	        _container.RegisterSingleton<IMvxSingleViewModelCache>(singleViewModelCache);
	        var page = new MvxMultipleViewModelCache();
	        _container.RegisterSingleton<IMvxMultipleViewModelCache>(page);

            _container.RegisterSingleton<IFileService>(new FileService());
            _container.RegisterSingleton<INotificator>(new DroidNotificator());
            UserDialogs.Init(() => _context);
	        _container.RegisterSingleton<IApplication>(new ApplicationService());
	        // Resolved straight after registration, so the instance whose Start is awaited below
	        // is the one held as the singleton.
	        var app = Mvx.IoCProvider.Resolve<IApplication>();

            _container.RegisterType<IMatfilePlatformManager, MatfilePlatformManager>();
	        _container.RegisterSingleton(UserDialogs.Instance);
	        // Lazy registration builds the object on first resolve, so its constructor
	        // dependencies only need to be registered by that point.
	        _container.LazyConstructAndRegisterSingleton<IAppProperties, AppProperties>();
	        _container.LazyConstructAndRegisterSingleton<IJSExecute, JSExecute>();
	        _container.LazyConstructAndRegisterSingleton<ICurrentObjectsService, CurrentObjectsAndroidService>();
	        _container.RegisterType<IImagesLoader>(() => new DroidImagesLoader());
	        _container.RegisterSingleton<IHMIApplication>(() => new DroidHmiApplication());

            // Base platform services are set up before Start is awaited, because this async void
            // method returns to the caller at the first await; exceptions from Start are recorded.
            base.InitializePlatformServices();
            try
            {
                // An exception escaping an async void method would be rethrown with no caller to
                // catch it, so it is reported to Crashes here instead.
                await app.Start();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
	        
        }

	    protected override IMvxApplication CreateApp()
		{
			return new App();
		}

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            // ViewAssemblies is passed so the custom presenter can find view types for the view
            // models it is asked to show.
            return new CustomPresenter(ViewAssemblies);
        }

        protected override async void InitializeLastChance()
        {
	        base.InitializeLastChance();
		    // Logging is set up before the awaits below, so failures while starting the JS bridge
		    // or extracting data already reach the log file.
		    InitFileStorageLogger();
	        await Mvx.IoCProvider.Resolve<IApplication>().InitJSBrindgeEngine();
		    var service = Mvx.IoCProvider.Resolve<IDataSynchronizationService>();
		    // Extraction runs only when default data is missing, which keeps launches that already
		    // have data from repeating it.
		    if (!service.IsDefaultDataReady)
	        {
	            await service.ExtractData();
		    };
        }

        private void InitFileStorageLogger()
        {
            var fileService = Mvx.IoCProvider.Resolve<IFileService>();
            // The logs go in a POVX subfolder of the documents directory supplied by the
            // registered file service.
            var loggerFolder = fileService.MyDocumentsDirectory + "/POVX";
            AppLogsManager.InitApplicationLogs(loggerFolder);

            // Three hooks cover exceptions raised by the Android runtime, exceptions unhandled in
            // the AppDomain, and faulted tasks that were never observed, and each one writes to
            // the same log.
            AndroidEnvironment.UnhandledExceptionRaiser += (sender, e) => AppLogsManager.SaveExceptionToLog(e.Exception);
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => AppLogsManager.SaveExceptionToLog(e.ExceptionObject);
            TaskScheduler.UnobservedTaskException += (sender, e) => AppLogsManager.SaveExceptionToLog(e.Exception);

            PLog.SetLogger(new AndroidLogger());
        }

		protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            // The base factories are registered first so the defaults stay. Each custom factory is
            // matched by view type and binding name, for example a "TextColor" binding on a
            // TextView.
            base.FillTargetFactories(registry);
            registry.RegisterFactory(new MvxCustomBindingFactory<CheckBox>("CheckedChanged",
                view => new CheckedCheckBoxBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>("BackgroundColor",
                view => new BackgroundColorBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("TextColor", view => new TextViewTextColorBinding(view)));
            registry.RegisterCustomBindingFactory<View>("Touch",
                view => new MvxViewTouchBinding(view));
        }
    }
}
