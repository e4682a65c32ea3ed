/*
 * Configures the MvvmCross Android start-up for App. InitializeFirstChance sets the SQLite
 * provider, starts App Center and registers platform services, dialogs and the IHMIApplication in
 * the IoC container. It then runs the base setup and awaits application start and the optional
 * update service. InitializeLastChance runs the base step, sets up file logging and process-wide
 * exception handlers, and then awaits the JS bridge engine and all database migrations. The
 * remaining overrides supply the top-activity tracker, the App instance, the view presenter and
 * extra binding target names.
 */
using System;
using Android.Content;
using MvvmCross.Platforms.Android.Core;
using System.Threading.Tasks;
using Plugin.CurrentActivity;
using MvvmCross;
using Acr.UserDialogs;
using Valrenia.LannoRel.HmiXamarinApp.Core;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using MvvmCross.IoC;
using Android.App;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Dependencies;
using MaterialCatalog;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using Android.Runtime;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.Server.Models;
using Android.Graphics;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Helpers;
using Valrenia.POVX.Logs;
using MvvmCross.Core;
using MvvmCross.Binding.Bindings.Target.Construction;
using Android.Widget;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Bindings;
using MvvmCross.Views;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers;
using MvvmCross.Plugin;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Services;
using AndroidX.Core.View;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using SQLitePCL;
using Valrenia.LannoRel.HmiXamarinApp.Core.Migrations;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Binding.Bindings.Target;
using Android.Graphics.Drawables;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.AppCompat.Graphics.Drawable;
using AndroidX.RecyclerView.Widget;
using AndroidX.CardView.Widget;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Drivers.Droid;
using Android.Locations;
using Android.Bluetooth;
using Valrenia.POVX.Discovery;
using Valrenia.POVX.Event;
using System.Diagnostics;
using Valrenia.LannoRel.HmiXamarinApp.Droid.BroadcastReceivers;
using Valrenia.POVX.Logs.Models;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid
{
    public class Setup : MvxAndroidSetup<App>
    {
        IMvxIoCProvider _container;

        /// <summary>
        /// A property rather than a stored value, so each read returns the activity that is current
        /// at that moment. UserDialogs.Init relies on this to show dialogs over the activity on
        /// top.
        /// </summary>
        private static Android.App.Activity _context => CrossCurrentActivity.Current.Activity;

        /// <summary>
        /// Because this is async void, the code after the first await runs after the caller has
        /// returned, so the base setup runs before it and exceptions from the awaited tasks are
        /// recorded.
        /// </summary>
        protected override async void InitializeFirstChance()
        {
            // SQLitePCL needs its provider set before any SQLite connection is opened, so this
            // step comes first.
            raw.SetProvider(new SQLite3Provider_e_sqlite3());

            AppCenter.Start("APP_CENTER_APP_SECRET",typeof(Analytics), typeof(Crashes));

            _container = Mvx.IoCProvider.Resolve<IMvxIoCProvider>();
            _container.RegisterSingleton<AbsEmailSender>(new DroidEmailSender());
            _container.RegisterSingleton(new IOHelperDroid() as IOHelper);

            InitializeLifetimeMonitor();
            InitializeAndroidCurrentTopActivity();
            RegisterPresenter();

            _container.RegisterSingleton<IMvxAndroidGlobals>(this);
            // One sink instance is registered under both the sink and the source interfaces, so
            // results pushed into the sink reach listeners on the source.
            var mvxIntentResultSink = new MvxIntentResultSink();
            _container.RegisterSingleton<IMvxIntentResultSink>(mvxIntentResultSink);
            _container.RegisterSingleton<IMvxIntentResultSource>(mvxIntentResultSink);
            _container.RegisterType<IAbstractBitmapFactory>(() => new DroidBitmapFactory());
            _container.RegisterType<IPdfService, PdfService>();
            _container.RegisterType<INotificator, DroidNotificator>();
            _container.RegisterType<ISnackBarService, DroidSnackBar>();
            _container.RegisterType<IFirebaseLogger, AndroidFirebaseLogger>();
            _container.RegisterType<ISettingsApplicationService, SettingsApplicationAndroidService>();
            _container.RegisterType<ISettingsApplicationService, SettingsApplicationAndroidService>();
            _container.RegisterType<IPermissionsService, PermissionsService>();
            var mvxSingleViewModelCache = new MvxSingleViewModelCache();
            _container.RegisterSingleton<IMvxSingleViewModelCache>(mvxSingleViewModelCache);
            var mvxMultipleViewModelCache = new MvxMultipleViewModelCache();
            _container.RegisterSingleton<IMvxMultipleViewModelCache>(mvxMultipleViewModelCache);
            _container.RegisterSingleton<IFileService>(new FileService());
            _container.RegisterSingleton<INotificator>(new DroidNotificator());
            UserDialogs.Init(() => _context);
            _container.RegisterSingleton<IApplication>(new ApplicationService());
            // Resolved right after registration, which gives the same singleton, so Start can be
            // awaited once the base setup has run.
            var applicationService = Mvx.IoCProvider.Resolve<IApplication>();
           _container.RegisterType<IMatfilePlatformAccessManager, MatfilePlatformAccessManagerDroid>();
            _container.RegisterSingleton(UserDialogs.Instance);
            _container.LazyConstructAndRegisterSingleton<IAppProperties, AppProperties>();
            _container.LazyConstructAndRegisterSingleton<IJSExecute, JSExecute>();
            _container.LazyConstructAndRegisterSingleton<ICurrentObjectsService, CurrentObjectsAndroidService>();
            _container.RegisterType<IImagesLoader>(()=> new DroidImagesLoader());
            // Registered with a factory, so DroidHmiApplication is built when IHMIApplication is
            // first resolved, and its printer restore and receiver registration run at that point.
            _container.RegisterSingleton<IHMIApplication>(() => new DroidHmiApplication());

            // Runs after all the registrations above, so the base setup can resolve them.
            base.InitializeFirstChance();

            // Exceptions from the awaits are caught and sent to Crashes.TrackError, which App
            // Center was started with above. Without the catch they would surface from an async
            // void method with no caller to observe them.
            try
            {
                await applicationService.Start();

                // Skipped when no update service is registered.
                if (Mvx.IoCProvider.TryResolve<IAppUpdateService>(out var svc))
                {
                    await svc.Initialize();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected override void InitializeAndroidCurrentTopActivity()
        {
            // DroidHmiApplication.TopActivity resolves IMvxAndroidCurrentTopActivity, so it reads
            // this tracker.
            var currentTopActivity = new LannorelAndroidCurrentTopActivity();
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidCurrentTopActivity>(currentTopActivity);
        }

        protected override IMvxApplication CreateApp()
        {
            return new App();
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            return new CustomPresenter(ViewAssemblies);
        }

        /// <summary>
        /// Perform final initialization
        /// </summary>
        protected override async void InitializeLastChance()
        {
            base.InitializeLastChance();

            // Set up before the awaits, so the exception handlers and logger are in place while
            // the JS bridge and migrations run.
            InitFileStorageLogger();

            // Migrations start only after the JS bridge engine has finished initializing. An
            // exception in either step skips what follows, since nothing here catches it.
            await Mvx.IoCProvider.Resolve<IApplication>().InitJSBrindgeEngine();

            await Mvx.IoCProvider.Resolve<MigrationsManager>().ExecuteAllMigrations();
            
        }

        private void InitFileStorageLogger()
        {
            var fileStorageService = Mvx.IoCProvider.Resolve<IFileService>();
            // A documents directory D gives the log folder D/POVX.
            var documentsPath = $"{fileStorageService.MyDocumentsDirectory}/POVX";

            AppLogsManager.InitApplicationLogs(documentsPath);

            // Three handlers cover unhandled exceptions raised through the Android runtime,
            // unhandled exceptions in the app domain, and faulted tasks whose exceptions were
            // never observed. Each one writes the exception to the same application log.
            AndroidEnvironment.UnhandledExceptionRaiser += (sender, e) =>
            {
                AppLogsManager.SaveExceptionToLog(e.Exception);
            };

            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                AppLogsManager.SaveExceptionToLog(e.ExceptionObject);
            };

            TaskScheduler.UnobservedTaskException += (sender, e) =>
            {
                AppLogsManager.SaveExceptionToLog(e.Exception);
            };

            // From here on, PLog calls such as those in DroidHmiApplication go to AndroidLogger.
            PLog.SetLogger(new AndroidLogger());
        }

        /// <summary>
        /// The base factories are kept and these add new binding target names. For example, a
        /// binding on "TextColor" of a TextView is handled by TextViewTextColorBinding.
        /// </summary>
        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);
            registry.RegisterFactory(new MvxCustomBindingFactory<CheckBox>("CheckedChanged", view => new CheckedCheckBoxBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Views.View>("BackgroundColor", view => new BackgroundColorBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("TextColor", (TextView view) => new TextViewTextColorBinding(view)));
            registry.RegisterCustomBindingFactory<Android.Views.View>(
                "Touch",
                view => new MvxViewTouchBinding(view));
            registry.RegisterCustomBindingFactory<TextView>(
            "TextStyle",
            textView => new TextViewTextStyleBinding(textView));
        }
    }
}
