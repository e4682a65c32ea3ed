using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Callbacks;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using System;
using System.IO;
using Android.Content;
using Android.Net;
using Android.Webkit;
using AndroidX.DocumentFile.Provider;
using Android.Runtime;
using Plugin.CurrentActivity;
using Xamarin.Essentials;
using Valrenia.LannoRel.HmiXamarinApp.Core;
using Valrenia.POVX.Logs;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid
{
    /// <summary>
    /// Launcher entry and handler for VIEW intents that carry project files; NoHistory removes it
    /// from the back stack once the app moves on.
    /// </summary>
    [Activity(MainLauncher = true, NoHistory = true, WindowSoftInputMode = Android.Views.SoftInput.AdjustResize, Icon = "@mipmap/ic_launcher", Label = "@string/app_name", Theme = "@style/AppTheme.Splash", LaunchMode = LaunchMode.SingleInstance)]
    [IntentFilter(
    new[] { "android.intent.action.VIEW" },
    DataPathPattern = @".*\\.mproj",
    DataMimeType = "*/*",
    DataSchemes = new[] { "file", "content", "ftp", "ftps", "sftp", "http", "https", "" },
    Categories = new[] { "android.intent.category.DEFAULT", "android.intent.category.OPENABLE" }
    )]
    [IntentFilter(
        new[] { "android.intent.action.VIEW" },
        DataMimeTypes = new[] { "application/mproj", "application/x-mproj" },
        Categories = new[] { "android.intent.category.DEFAULT", "android.intent.category.OPENABLE" },
        Icon="@mipmap/ic_launcher"
    )]
    [IntentFilter(new[] { "android.intent.action.VIEW" },
       DataScheme = ContentResolver.SchemeContent,
       DataMimeTypes = new[] { "application/octet-stream", "application/zip" },
       Categories = new[] { Intent.CategoryDefault, Intent.CategoryOpenable },Icon="@mipmap/ic_launcher")]//CATEGORY: Must have flags for VIEW and OPENABLE(very important)
    public class SplashScreenActivity
        : MvvmCross.Platforms.Android.Views.MvxSplashScreenActivity<Setup, Core.App>
    {
        
        public SplashScreenActivity()
            : base(Resource.Layout.SplashScreen)
        {
        }

        // Any incoming project file is captured before the MvvmCross base runs, so it is ready
        // when the main page loads.
        protected override async void OnCreate(Bundle bundle)
        {

            var actionType = Intent.Action;
            var type = Intent.Type;
            Task openTask = null;

            // Intent.Action is assumed non-null here; a launch intent with no action would throw
            // on Equals.
            if (actionType.Equals(Intent.ActionView))
            {
                // If IoC can already resolve ICurrentObjectsService, the app is running and the
                // project is opened at once; otherwise the data is only stored and opened later,
                // once index.html has loaded.
                if (MvvmCross.Mvx.IoCProvider != null &&
                    MvvmCross.Mvx.IoCProvider.TryResolve<ICurrentObjectsService>(out _))
                {
                    ImportData(Intent.Data);
                    openTask = RecivedDataContext.Current.OpenRecivedProject(); 
                    
                }
                else
                    ImportData(Intent.Data);
            }

            // On API 26 (Oreo) the orientation is always reset to Unspecified; other versions pick
            // it from the device idiom.
            if(Build.VERSION.SdkInt != BuildVersionCodes.O)
            {
                if(DeviceInfo.Idiom == DeviceIdiom.Tablet)
                {
                    if (RequestedOrientation != ScreenOrientation.Unspecified)
                    {
                        RequestedOrientation = ScreenOrientation.Sensor;
                    }
                }
                else if(DeviceInfo.Idiom == DeviceIdiom.Phone)
                {
                    if (RequestedOrientation != ScreenOrientation.Portrait)
                    {
                        RequestedOrientation = ScreenOrientation.SensorPortrait;
                    }
                }
            }
            else
            {
                RequestedOrientation = ScreenOrientation.Unspecified;
            }
            
            
            // The title feature must be requested before base.OnCreate, which sets the content
            // view.
            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);
            Application.RegisterComponentCallbacks(new LifecycleCallbacks());
            Application.RegisterActivityLifecycleCallbacks(new ActivityLifecycleCallbacks());
            Window.DecorView.SystemUiVisibility = StatusBarVisibility.Visible;
            this.Window.AddFlags(WindowManagerFlags.Fullscreen);
            CrossCurrentActivity.Current.Init(this, bundle);
            InitFirebaseLogger(bundle);
#if DEBUG
            global::Android.Webkit.WebView.SetWebContentsDebuggingEnabled(true);
#endif
            
            Valrenia.POVX.Logs.PLog.SetLogger(new Valrenia.LannoRel.HmiXamarinApp.Droid.AndroidLogger());
            if (openTask != null)
                await openTask;
        }
      
        private void InitFirebaseLogger(Bundle bundle)
        {
        }

        private void ImportData(Android.Net.Uri dataUri)
        {
            var scheme = dataUri.Scheme;

            if (ContentResolver.SchemeContent.Equals(scheme))
            {
                try
                {
                    var resolver = ContentResolver;
                    var fileManager = DocumentFile.FromSingleUri(this, dataUri);
                    var name = fileManager.Name;
                    
                    if (Path.GetExtension(name).Contains(".mproj"))
                    {
                        using (var inStream = resolver.OpenInputStream(dataUri))
                        {
                            if (inStream.CanRead)
                            {
                                // The stream is copied to its end into a memory buffer, so the
                                // whole file is held in memory.
                                using (var memStream = new MemoryStream())
                                {
                                    inStream.CopyTo(memStream);
                                    var bytes = memStream.ToArray();
                                    RecivedDataContext.Current.SetData(bytes, name);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        // Default data is extracted before the first view model starts, so the views always find
        // it present.
        protected override async Task RunAppStartAsync(Bundle bundle)
        {
            var dis = MvvmCross.Mvx.IoCProvider.Resolve<IDataSynchronizationService>();
            if (!dis.IsDefaultDataReady)
            {
                await dis.ExtractData();
            }

            await base.RunAppStartAsync(bundle);
        }
    }
}
