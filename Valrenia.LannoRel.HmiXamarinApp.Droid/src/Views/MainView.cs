using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using AndroidX.Fragment.App;
using Valrenia.POVX.Logs;
using Valrenia.LannoRel.HmiXamarinApp.Core;
using Valrenia.LannoRel.HmiXamarinApp.Core.Extension;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.Attributes;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.Contracts;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.UIMethods;
using Valrenia.LannoRel.HmiXamarinApp.Core.Managers.Catalog;
using Valrenia.LannoRel.HmiXamarinApp.Core.Messenger;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs;
using Valrenia.LannoRel.HmiXamarinApp.Droid.JSBridge.JSInterfaces;
using Valrenia.LannoRel.HmiXamarinApp.Droid.WebClients;
using MaterialCatalog.Database;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json.Linq;
using Plugin.CurrentActivity;
using Xamarin.Essentials;
using ZXing.Mobile;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    /// <summary>
    /// Orientation and screen-size changes are handled in place, so the activity and its WebView
    /// are not recreated on rotation, and the loaded page and bridge state survive.
    /// </summary>
    [Activity(
        Theme = "@style/MainActivityScreen",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        Label = "Marking",
        NoHistory = false,
        AlwaysRetainTaskState = true,
        WindowSoftInputMode = SoftInput.AdjustNothing)]
    public class MainView : BaseActivity<MainViewModel>, IJSBridgeView
    {
        /// <summary>
        /// Preferences flag that stays false until the project migration has finished or has been
        /// found to be impossible; once true, OnStart never runs the migration again.
        /// </summary>
        private const string StorageMigratedKey = "storage_migrated";

        private volatile WebView myWebView;
        private volatile IOHelper ioHelper;
        private volatile CatalogRepository repository;

        private JSBridgeEngine jSBridgeEngine;
        private JSApp jsApp;
        private IJSExecute _jsExecute;

        private IMvxMessenger messenger;
        private Boolean _isJsonApplicationAlreadyRunned = false;
        private MvxSubscriptionToken updateDefaultDataMessageToken;
        private MvxSubscriptionToken updateDataStatusMessageToken;
        private MvxSubscriptionToken updateDataStartMessageToken;
        private IDataSynchronizationService _dataSynchronizationService;
        private MvvmCross.Navigation.IMvxNavigationService navigationService;

        private Boolean htmlReady = false;
        private bool isActiveActivity;

        /// <summary>
        /// MvvmCross setup has to be initialised before any IoC resolves, and the resolves here
        /// come before base.OnCreate. The web view and bridge then need the registered JSApp to
        /// exist before the page is loaded.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            var setup = MvvmCross.Platforms.Android.Core.MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext);
            setup.EnsureInitialized();
            CrossCurrentActivity.Current.Init(this, savedInstanceState);

            ioHelper = MvvmCross.Mvx.IoCProvider.Resolve<IOHelper>();
            navigationService = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Navigation.IMvxNavigationService>();
            _jsExecute = MvvmCross.Mvx.IoCProvider.Resolve<IJSExecute>();
            jSBridgeEngine = MvvmCross.Mvx.IoCProvider.Resolve<JSBridgeEngine>();

            base.OnCreate(savedInstanceState);

            _dataSynchronizationService = MvvmCross.Mvx.IoCProvider.Resolve<IDataSynchronizationService>();

            Platform.Init(this, savedInstanceState);

            MobileBarcodeScanner.Initialize(Application);

            SetOrientation();

            SetContentView(Resource.Layout.main_view);

            var context = global::Android.App.Application.Context.ApplicationContext;
            // JSApp carries the locale, the phone flag, camera presence and the app version name
            // into the web application's init data.
            jsApp = JSApp.SetupAndroid(TranslationLanguagePriority.CurrentLocale(), DeviceInfo.Idiom == DeviceIdiom.Phone, CheckCamera(), context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName);

            MvvmCross.Mvx.IoCProvider.RegisterSingleton(jsApp);

            // The repository is resolved after JSApp is registered as a singleton, so it is
            // resolved with that instance already in place.
            repository = MvvmCross.Mvx.IoCProvider.Resolve<CatalogRepository>();
            SetupWebView();

            messenger = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>();
            updateDefaultDataMessageToken = messenger.Subscribe<UpdateDefaultDataMessage>(UpdateDefaultDataHandler);
            updateDataStatusMessageToken = messenger.Subscribe<Core.Models.Catalog.DataSynchModel>(DataSynchronizationStatusHandler);
            updateDataStartMessageToken = messenger.Subscribe<UpdateDataStartMessage>(DataSynchronizationStartHandler);
        }

        /// <summary>
        /// The migration runs before discovery and page start, so projects are already in app
        /// storage when the web application first reads them.
        /// </summary>
        protected override async void OnStart()
        {
            base.OnStart();
            
            var storageMigrated = Preferences.Get(StorageMigratedKey, false);

            if (!storageMigrated)
            {
                // The awaited work runs off the UI thread. Because this is async void, lifecycle
                // callbacks can run while it is still going.
                await Task.Run(async () =>
                {
                    // Подобные операции (чтение/запись проектов) необходимо проводить в фоне, чтобы не блокировать основной поток
                    await MigrateProjectsToAppStorage();
                });
            }

            // Включаем поиск HMI устройств по BT (если уже есть разрешение пользователя, либо старая Android версия)
            if ((int)global::Android.OS.Build.VERSION.SdkInt < 31 || await PermissionUtils.IsBluetoothAllowed(checkPermissionOnly: true))
            {
                // On API 31 and above, discovery starts only if Bluetooth permission was granted
                // earlier. The check does not prompt for it.
                ViewModel.BeginDiscovery();
            }

            // если возвращаемся в приложение где приложение запущено
            if (_isJsonApplicationAlreadyRunned == false)
            {
                // Nothing starts while default data is not ready. UpdateDefaultDataHandler starts
                // the application later, when it is.
                await RunJSApplication();
            }
        }

        /// <summary>
        /// Unsubscribing here stops messenger callbacks from reaching a destroyed activity.
        /// </summary>
        protected override void OnDestroy()
        {
            messenger.Unsubscribe<UpdateDefaultDataMessage>(updateDefaultDataMessageToken);
            messenger.Unsubscribe<Core.Models.Catalog.DataSynchModel>(updateDataStatusMessageToken);
            messenger.Unsubscribe<UpdateDataStartMessage>(updateDataStartMessageToken);

            base.OnDestroy();
        }

        /// <summary>
        /// isActiveActivity controls whether a paused sync is resumed. It is true only between
        /// OnResume and OnPause.
        /// </summary>
        protected override void OnPause()
        {
            isActiveActivity = false;
            base.OnPause();
        }

        protected override void OnResume()
        {
            isActiveActivity = true;
            // The editor and the wizard take the script runner over while they are shown.
            _jsExecute.SetWebView(myWebView);
            base.OnResume();
        }

        public void RunHtmlPage(string indexPage, string[] jsScripts = null)
        {
            myWebView.LoadUrl(HtmlPageAbsoluteUrl(indexPage));
            if (jsScripts != null)
            {
                foreach(var script in jsScripts)
                {
                    _jsExecute.RunJs(script);
                }
            }
        }

        /// <summary>
        /// Returns null when the file is missing, and LoadUrl then receives null. The root path
        /// ends up with a double slash, for example ".../webcontent//index.html".
        /// </summary>
        private string HtmlPageAbsoluteUrl(string indexPage) 
        {
            var rootDir = ioHelper.GetDirectoryPath("webcontent") + "/";
            var absoluteFileUrl = rootDir + "/" + indexPage;
            if (System.IO.File.Exists(absoluteFileUrl))
                return "file://" + rootDir + "/" + indexPage;

            return null;
        }

        /// <summary>
        /// htmlReady makes the default page load at most once per activity instance. The flag is
        /// set only after SetupAppData has completed.
        /// </summary>
        private async Task RunJSApplication(string defaultIndexPage = "index.html")
        {
            if (htmlReady == false && _dataSynchronizationService.IsDefaultDataReady == true)
            {
                _isJsonApplicationAlreadyRunned = true;
                await SetupAppData();
                htmlReady = true;
                RunHtmlPage(defaultIndexPage);
            }
        }
        /// <summary>
        /// Rebuilds the catalogue data and pushes fresh init data to the page that is already
        /// loaded, rather than reloading the page.
        /// </summary>
        private async Task ReloadJSApplication()
        {
            if (_dataSynchronizationService.IsDefaultDataReady == true)
            {
                await SetupAppData(true, forceDataReload: true);
                var json = jsApp.GetJsAppInitDataToJson(repository);
                await MvvmCross.Mvx.IoCProvider.Resolve<JSBridgeEngine>()
                    .PushToUI(Core.JSBridge.DTO.JSBridgeContainer.Create("/update-init-data", JObject.Parse(json)));
            }
        }
        public override void OnRequestPermissionsResult(Int32 requestCode, String[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        private async Task SetupAppData(Boolean checkUpdate = true, Boolean forceDataReload = false)
        {
            await repository.BuildDefaultData(forceDataReload);
            await repository.BuildFiltersDataOpt();

            // проверяем, если данные о проекте приннты по QR коду (из ссылки), пропускаем
            if (RecivedDataContext.Current.IsPresent == false)
            {
                if (checkUpdate && await _dataSynchronizationService.IsNewVersionAvailable())
                {
                    await navigationService.Navigate<SyncDataViewModel>();
                }
            }
        }

        public object WebView 
        { 
            get { return myWebView; } 
        }

        public string WebViewName
        {
            get { return "MainView"; }
        }

        [Obsolete("Moved to IOHelper class")]
        public void SendEmail(string fileName, string wishListName)
        {
            var filePath = ioHelper.GetFilePath(fileName);
            Java.IO.File dir = ApplicationContext.ExternalCacheDir;
            var file = Java.IO.File.CreateTempFile(fileName.Split('.').First(), "." + fileName.Split('.').Last(), dir);
            file.SetWritable(true);
            System.IO.File.Copy(filePath, file.Path, true);
            Intent sendIntent = new Intent("android.intent.action.SEND");
            var uri = AndroidX.Core.Content.FileProvider.GetUriForFile(this, PackageName + ".fileprovider", file);
            sendIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
            sendIntent.PutExtra(Intent.ExtraSubject,
                "Northwind Marking App: export of the wishlist '" + wishListName + "'");
            sendIntent.PutExtra(Intent.ExtraStream, uri);
            sendIntent.SetType("message/rfc822");
            StartActivityForResult(Intent.CreateChooser(sendIntent, "Send mail..."), 1);
        }

        /// <summary>
        /// Turns the WebView's JS callback into a Task. CompletionTask completes with the parsed
        /// value if the JS result is "true" or "false"; any other value, including null, completes
        /// it with false.
        /// </summary>
        public class JavascriptResult : Java.Lang.Object, IValueCallback
        {
            public bool Result;
            private TaskCompletionSource<bool> jsCompletionSource = new TaskCompletionSource<bool>();
            
            public Task<bool> CompletionTask
            {
                get => this.jsCompletionSource.Task;
            }

            public void OnReceiveValue(Java.Lang.Object result)
            {
                var resultStr = result?.ToString();

                if (Boolean.TryParse(resultStr, out var val))
                {
                    this.Result = val;
                    this.jsCompletionSource.SetResult(val);
                }
                else
                {
                    this.jsCompletionSource.TrySetResult(false);
                }
            }
        }

        static bool CheckCamera()
        {
            return global::Android.Hardware.Camera.NumberOfCameras > 0;
        }

        private void SetOrientation()
        {
            RequestedOrientation = DeviceInfo.Idiom == DeviceIdiom.Phone ? ScreenOrientation.SensorPortrait : ScreenOrientation.SensorLandscape;
        }
        
        /// <summary>
        /// The page decides what Back does. If its history can go back, the back command is pushed
        /// to the UI; otherwise the system default closes the activity.
        /// </summary>
        [JSBridgeMethod("ws/project/native-back")]
        public override async void OnBackPressed()
        {
            var result = new JavascriptResult();

            myWebView.EvaluateJavascript("window.canAppHistoryBack();", result);

            // If canAppHistoryBack returns something that is not a boolean, this await yields
            // false and the system default Back runs.
            var backResult = await result.CompletionTask; //ожидаем ответ от JS

            if (backResult && result.Result)
            {
                await jSBridgeEngine.PushToUI(Core.JSBridge.DTO.JSBridgeContainer.BackCommand);
                return;
            }

            base.OnBackPressed();
        }

        /// <summary>
        /// Completed and Error both close the progress dialog before navigating on. A Pause status
        /// is resumed only while this activity is in the foreground.
        /// </summary>
        private async void DataSynchronizationStatusHandler(Core.Models.Catalog.DataSynchModel syncModel)
        {
            if (syncModel.DataSynchStatus == Core.Models.Catalog.DataSynchStatus.Completed)
            {
                await ReloadJSApplication();

                if (_dataSynchronizationService.ProgressViewModel != null)
                {
                    await navigationService.Close(_dataSynchronizationService.ProgressViewModel);
                }

                // When the app is in the background, no dialog is shown, and only the versions
                // status is sent to the page.
                if (_application.IsInBackground == true)
                {
                    await MvvmCross.Mvx.IoCProvider.Resolve<UICommonMethods>().SendVersionsStatus();
                }
                else
                {
                    await navigationService.Navigate<SyncDataDoneViewModel>();
                }
            }
            else if (syncModel.DataSynchStatus == Core.Models.Catalog.DataSynchStatus.Error)
            {
                if (_dataSynchronizationService.ProgressViewModel != null)
                {
                    await navigationService.Close(_dataSynchronizationService.ProgressViewModel);
                }
                await navigationService.Navigate<SyncDataErrorViewModel>();
            }
            else if (syncModel.DataSynchStatus == Core.Models.Catalog.DataSynchStatus.Pause)
            {
                if (isActiveActivity == true)
                {
                    await _dataSynchronizationService.SynchResume();
                }
            }
            // Core.Models.Catalog.DataSynchStatus.SyncStarted - не нужно ничего отображать...
        }

        /// <summary>
        /// Only index.html goes through RunJSApplication's ready gate. Any other page is loaded
        /// directly on the main thread.
        /// </summary>
        private void UpdateDefaultDataHandler(UpdateDefaultDataMessage msg)
        {
            if (msg.HtmlFile == "index.html")
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await RunJSApplication(defaultIndexPage: msg.HtmlFile);
                });
            }
            else MainThread.BeginInvokeOnMainThread(() =>
            {
                RunHtmlPage(msg.HtmlFile);
            });
        }

        private async void DataSynchronizationStartHandler(UpdateDataStartMessage message)
        {
            await _dataSynchronizationService.SynchStart();
        }

        private void SetupWebView()
        {
            myWebView = FindViewById<WebView>(Resource.Id.webview);

            myWebView.AddJavascriptInterface(new JSBridgeInterface(), "JSBridge");
            myWebView.SetWebChromeClient(new LannorelWebChromeClient());
            myWebView.SetWebViewClient(new MainViewWebViewClient());
            _jsExecute.SetWebView(myWebView);
            SetWebViewSettings();
        }

        private void SetWebViewSettings()
        {
            myWebView.Settings.JavaScriptEnabled = true;
            myWebView.Settings.UseWideViewPort = true;
            myWebView.Settings.LoadWithOverviewMode = true;
            myWebView.Settings.DomStorageEnabled = true;
            myWebView.Settings.LoadsImagesAutomatically = true;
            myWebView.Settings.AllowContentAccess = true;
            myWebView.Settings.AllowFileAccess = true;

            // Remote debugging of WebView contents is turned on only for debug builds.
#if DEBUG
            global::Android.Webkit.WebView.SetWebContentsDebuggingEnabled(true);
#endif
        }

        /// <summary>
        /// Every exit path sets the migrated flag, so a refused permission or a missing folder is
        /// never tried again. Only .mproj files are copied and then deleted from the old location.
        /// </summary>
        internal static async Task MigrateProjectsToAppStorage()
        {
            PLog.V($"Start projects migration: from public Documents to in-app storage");
            // Если Android 11 (и выше), либо разрешение не выдано - не копируем
            if (VersionTracking.IsFirstLaunchEver && (int)global::Android.OS.Build.VERSION.SdkInt >= 30)
            {
                PLog.V($"Stop projects migration: Android >= 11, migration is impossible");
                Preferences.Set(StorageMigratedKey, true);
                return;
            }

            if (!await PermissionUtils.IsStorageAccessible())
            {
                PLog.V($"Stop projects migration: storage permission was declined");
                Preferences.Set(StorageMigratedKey, true);
                return;
            }

            var sdpath = global::Android.OS.Environment.DirectoryDocuments;
            var oldProjectsRoot = global::Android.OS.Environment.GetExternalStoragePublicDirectory(sdpath).AbsolutePath;
            var oldProjectsPath = Path.Combine(oldProjectsRoot, Constants.RootFolderName);

            if (!System.IO.Directory.Exists(oldProjectsPath))
            {
                PLog.V($"Stop projects migration: nothing to migrate");
                Preferences.Set(StorageMigratedKey, true);
                return;
            }

            var specialFolder = System.Environment.SpecialFolder.Personal;
            var rootFolderPath = System.Environment.GetFolderPath(specialFolder);
            var newProjectsPath = Path.Combine(rootFolderPath, Constants.RootFolderName);

            PLog.V($"Process projects migration: copying files");
            DirectoryExtensions.Copy(oldProjectsPath, newProjectsPath, ".mproj");
            DirectoryExtensions.DeleteAccessibleEntities(oldProjectsPath, ".mproj");
            PLog.V($"Stop projects migration: finish");
            Preferences.Set(StorageMigratedKey, true);
        }
    }
}
