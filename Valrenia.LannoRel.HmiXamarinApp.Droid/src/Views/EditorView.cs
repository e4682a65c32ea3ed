/*
 * Hosts the web-based editor. It loads a local page into a WebView, hands the WebView to the
 * shared JavaScript executor and exposes a bridge object to page scripts. It answers the page's
 * file picker requests. Across recreation it saves the WebView state and the view model's current
 * parameter as JSON in the bundle, then restores both instead of reloading the page. The back key
 * is routed to the view model's command.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.Contracts;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Editor;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Controls;
using Valrenia.LannoRel.HmiXamarinApp.Droid.JSBridge.JSInterfaces;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using Valrenia.LannoRel.HmiXamarinApp.Droid.WebClients;
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Newtonsoft.Json;
using System;


namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    [MvxActivityPresentation]
    [PhoneView]
    [Activity(Theme = "@style/AppTheme.NoActionBar", NoHistory = false, AlwaysRetainTaskState = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.SensorPortrait)]
    public class EditorView : BaseActivity<EditorViewModel>, IEditorWebViewActivity, IJSBridgeView
    {
       
        /// <summary>
        /// Request code that ties the picker result in OnActivityResult back to LoadImages.
        /// </summary>
        private int FILECHOOSER_RESULTCODE = 1;
        private const string VM_DATA_KEY = "view_model_parameter";
        private Android.Webkit.WebView webView;
        /// <summary>
        /// Set by LoadImages and answered once the picker returns.
        /// </summary>
        private IValueCallback filePathCallback;

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == FILECHOOSER_RESULTCODE)
            {
                if (filePathCallback != null)
                {
                    // A cancelled pick or a result without data yields null; otherwise the
                    // callback gets a one-element array with the chosen URI.
                    Android.Net.Uri[] result = (data == null || resultCode != Result.Ok) ? null : new Android.Net.Uri[] { data.Data };
                    try
                    {
                        this.filePathCallback.OnReceiveValue(result);
                    }
                    catch (Exception)
                    {
                        // If delivering the result throws, the callback still gets a null answer.
                        filePathCallback?.OnReceiveValue(null);
                    }
                }
            }
            base.OnActivityResult(requestCode, resultCode, data);
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Runs the MvvmCross setup to completion before base.OnCreate, which loads the view
            // model.
            var s = MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext);
            s.EnsureInitialized();

            Xamarin.Essentials.Platform.Init(this, bundle);
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.editor_view);
            // Acr.UserDialogs shows its dialogs on this activity.
            UserDialogs.Init(() => this);

            webView = FindViewById<Android.Webkit.WebView>(Resource.Id.editor_webview);

            var jsExecute = Mvx.IoCProvider.Resolve<IJSExecute>();
            jsExecute.SetWebView(webView);

            webView.SetWebChromeClient(new EditorChromeClient(this, "EDITOR"));
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.DomStorageEnabled = true;
            webView.Settings.AllowFileAccess = true;
            webView.Settings.MinimumFontSize = 1;
            webView.Settings.AllowContentAccess = true;
            webView.SetWebViewClient(new JSBridgeWebViewClient());
            // Page scripts reach the bridge object as window.JSBridge.
            webView.AddJavascriptInterface(new JSBridgeInterface(), "JSBridge");

            if (bundle != null)
            {
                // A parameter the view model already holds wins over the saved one; the key is
                // removed after restoring so it is not applied again.
                if (bundle.ContainsKey(VM_DATA_KEY) && ViewModel.CurrentEditorViewModelParameter == null)
                {
                    var parameterString = bundle.GetString(VM_DATA_KEY);
                    var parameter = JsonConvert.DeserializeObject<EditorViewModelParameter>(parameterString);
                    ViewModel.RestoreEditorViewModelParameter(parameter);
                    bundle.Remove(VM_DATA_KEY);
                }
                webView.RestoreState(bundle);
            }
            else
            {
                webView.LoadUrl("file://" + ViewModel.BasePath);
            }
        }

        /// <summary>
        /// Base is not called, so the back key never closes the activity on its own; the view model
        /// command decides.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel.BackPressedCommand.Execute(null);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            webView.SaveState(outState);
            if (ViewModel.CurrentEditorViewModelParameter != null)
            {
                // Serialized with Newtonsoft so OnCreate can deserialize the same type back.
                var parameterString = JsonConvert.SerializeObject(ViewModel.CurrentEditorViewModelParameter);
                outState.PutString(VM_DATA_KEY, parameterString);
            }
            base.OnSaveInstanceState(outState);
        }

        public object WebView => webView;

        /// <summary>
        /// nameof is fixed at compile time, so subclasses such as LandscapeEditorView also report
        /// EditorView.
        /// </summary>
        public string WebViewName => nameof(EditorView);

        public void LoadImages(IValueCallback filePathCallback)
        {
            this.filePathCallback = filePathCallback;

            var intent = new Intent(Intent.ActionGetContent);
            intent.AddCategory(Intent.CategoryOpenable);
            // Any MIME type is offered, and the openable category limits results to content that
            // can be opened as a stream.
            intent.SetType("*/*");

            StartActivityForResult(
                Intent.CreateChooser(intent, "File Chooser"),
                FILECHOOSER_RESULTCODE);
        }
    }
}
