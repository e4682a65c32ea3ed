/*
 * Portrait phone wizard screen that hosts a WebView running a local page and connects it to the
 * app through a JavaScript bridge. OnCreate first makes sure MvvmCross setup has run and then
 * inflates the layout. It registers the WebView with the IJSExecute service, enables JavaScript
 * and storage, and attaches the bridge object and clients. Last, it loads the page from the view
 * model's base path. WebView and WebViewName expose the view through IJSBridgeView.
 */
using System.Runtime.CompilerServices;
using Acr.UserDialogs;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.Contracts;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Droid.JSBridge.JSInterfaces;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using Valrenia.LannoRel.HmiXamarinApp.Droid.WebClients;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    [Activity(
        Theme = "@style/AppTheme.NoActionBar"
        , ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation
        , ScreenOrientation = ScreenOrientation.SensorPortrait
        , LaunchMode = LaunchMode.SingleTask
        )]
    [MvxActivityPresentation]
    [PhoneView]
    public class WizardView : BaseActivity<WizardViewModel>, IJSBridgeView
    {
        WebView webView;

        protected override void OnCreate(Bundle bundle)
        {
            // Setup must finish before base.OnCreate, which relies on MvvmCross to supply the view
            // model for this activity.
            var x = MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext);
            x.EnsureInitialized();

            base.OnCreate(bundle);

            SetContentView(Resource.Layout.wizard_view);

            UserDialogs.Init(() => this);
            
            webView = FindViewById<WebView>(Resource.Id.wizard_webview);
            // The WebView is handed to the IJSExecute service before the page loads.
            MvvmCross.Mvx.IoCProvider.Resolve<IJSExecute>().SetWebView(webView);
            
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.DomStorageEnabled = true;
            webView.Settings.AllowFileAccess = true;
            webView.Settings.AllowContentAccess = true;

            webView.SetWebChromeClient(new HmiWebViewChromeClient("WIZARD"));
            webView.SetWebViewClient(new JSBridgeWebViewClient());
            // Page scripts reach the bridge object under the global name JSBridge.
            webView.AddJavascriptInterface(new JSBridgeInterface(), "JSBridge");
            
            string currentUrl = webView.Url;
            
            webView.LoadUrl(@"file://" + ViewModel.BasePath);
        }

        public object WebView => webView;

        public string WebViewName => "WizardView";
    }
}
