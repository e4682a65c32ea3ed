// Stands in for Android.Webkit of Mono.Android (WebView, WebViewClient, WebChromeClient, WebSettings, ConsoleMessage ...): a page whose scripts run on Jint, with the clients called as Android calls them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using AndroidHost.Ui;

namespace Android.Webkit
{
    /// <summary>
    /// Marks a method a page may call on an object given to AddJavascriptInterface.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed partial class JavascriptInterfaceAttribute : Attribute
    {
    }

    public partial interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public partial interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
    }

    public partial class ConsoleMessage : Java.Lang.Object
    {
        private readonly string message;
        private readonly string sourceId;
        private readonly int lineNumber;

        public ConsoleMessage(string message, string sourceId, int lineNumber, MessageLevel msgLevel)
        {
            this.message = message;
            this.sourceId = sourceId;
            this.lineNumber = lineNumber;
        }

        public enum MessageLevel
        {
            Log,
            Warning,
            Error,
            Debug
        }

        public string Message()
        {
            return message;
        }

        public string SourceId()
        {
            return sourceId;
        }

        public int LineNumber()
        {
            return lineNumber;
        }
    }

    public partial class WebSettings : Java.Lang.Object
    {
        internal WebSettings()
        {
        }

        /// <summary>
        /// Off by default, as on Android: then the page's scripts do not run.
        /// </summary>
        public bool JavaScriptEnabled { get; set; }

        public bool DomStorageEnabled { get; set; }

        public bool UseWideViewPort { get; set; }

        public bool LoadWithOverviewMode { get; set; }

        public bool LoadsImagesAutomatically { get; set; } = true;

        public bool AllowContentAccess { get; set; } = true;

        public bool AllowFileAccess { get; set; }

        public int MinimumFontSize { get; set; } = 8;
    }

    public partial class WebViewClient : Java.Lang.Object
    {
        /// <summary>
        /// False: the WebView loads the URL itself.
        /// </summary>
        [Obsolete("deprecated")]
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return false;
        }

        /// <summary>
        /// Asks the string overload.
        /// </summary>
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
#pragma warning disable CS0618
            return ShouldOverrideUrlLoading(view, request.Url.ToString());
#pragma warning restore CS0618
        }

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    public partial class WebChromeClient : Java.Lang.Object
    {
        /// <summary>
        /// False: the message goes to the log (as "chromium" on Android).
        /// </summary>
        public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage)
        {
            return false;
        }

        /// <summary>
        /// True when the client will hand the chosen files (Android.Net.Uri[], or null) to the callback.
        /// </summary>
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            return false;
        }

        public abstract partial class FileChooserParams : Java.Lang.Object
        {
            public abstract string Title { get; }
        }
    }

    public partial class WebBackForwardList : Java.Lang.Object
    {
        internal WebBackForwardList(int size)
        {
            Size = size;
        }

        public int Size { get; }
    }

    /// <summary>
    /// LoadUrl, EvaluateJavascript and the page's own navigation are messages of the UI thread. A load of a
    /// file: URL runs the page's &lt;script&gt; blocks (inline, or src files beside it) in a new Jint engine whose
    /// global object is window (there is no DOM), with console, setTimeout/setInterval, location and the objects
    /// given to AddJavascriptInterface (known from the next load on, as on Android), then window.onload, then
    /// WebViewClient.OnPageFinished.
    /// </summary>
    public partial class WebView : View
    {
        private const string SavedUrlKey = "androidhost:webview:url";

        private readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
        private WebPage page;

        public WebView(Context context)
            : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public WebView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public WebViewClient WebViewClient { get; private set; }

        public WebChromeClient WebChromeClient { get; private set; }

        /// <summary>
        /// The URL of the page shown (set when its load starts); null before the first load.
        /// </summary>
        public string Url { get; private set; }

        internal static bool ContentsDebuggingEnabled { get; private set; }

        public static void SetWebContentsDebuggingEnabled(bool enabled)
        {
            ContentsDebuggingEnabled = enabled;
        }

        public void SetWebViewClient(WebViewClient client)
        {
            WebViewClient = client;
        }

        public void SetWebChromeClient(WebChromeClient client)
        {
            WebChromeClient = client;
        }

        public void AddJavascriptInterface(Java.Lang.Object @object, string name)
        {
            interfaces[name] = @object;
        }

        /// <summary>
        /// A null URL is ignored.
        /// </summary>
        public virtual void LoadUrl(string url)
        {
            if (url == null)
            {
                Log.Warn("WebView", "loadUrl(null) ignored");
                return;
            }
            Looper.PostToMain(() => Load(url));
        }

        /// <summary>
        /// Runs the script in the page on the UI thread and hands its value, JSON-encoded ("null" for undefined
        /// or an error), to the callback as a Java.Lang.String.
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            Looper.PostToMain(() =>
            {
                var json = CurrentPage().EvaluateToJson(script);
                resultCallback?.OnReceiveValue(new Java.Lang.String(json));
            });
        }

        /// <summary>
        /// Stand-in extension point: runs the script in the page at once on the UI thread and returns its value
        /// JSON-encoded ("null" for undefined); the host's screen print reads the page with it.
        /// </summary>
        public string EvaluateNow(string script)
        {
            return Looper.OnMain(() => CurrentPage().EvaluateToJson(script));
        }

        /// <summary>
        /// Stand-in extension point: the user taps the page's file input. WebChromeClient.OnShowFileChooser gets
        /// a callback; the files it is given (Android.Net.Uri[], or null when cancelled) go to the page's
        /// window.onFileChooserResult(paths), when the page defines it.
        /// </summary>
        public void ShowFileChooser()
        {
            Looper.OnMain(() =>
            {
                var shown = CurrentPage();
                var callback = new FileChooserCallback(this, shown);
                if (WebChromeClient == null || !WebChromeClient.OnShowFileChooser(this, callback, new ChooserParams()))
                {
                    Log.Info("WebView", "The page's file chooser was not shown (no WebChromeClient took it)");
                }
            });
        }

        public void StopLoading()
        {
        }

        public void ClearHistory()
        {
        }

        public void ClearCache(bool includeDiskFiles)
        {
        }

        /// <summary>
        /// Keeps the URL of the page in the bundle.
        /// </summary>
        public WebBackForwardList SaveState(Bundle outState)
        {
            if (Url == null)
            {
                return null;
            }
            outState.PutString(SavedUrlKey, Url);
            return new WebBackForwardList(1);
        }

        /// <summary>
        /// Loads the URL SaveState kept; null when the bundle has none.
        /// </summary>
        public WebBackForwardList RestoreState(Bundle inState)
        {
            var url = inState?.GetString(SavedUrlKey);
            if (url == null)
            {
                return null;
            }
            LoadUrl(url);
            return new WebBackForwardList(1);
        }

        protected override void Dispose(bool disposing)
        {
            page?.Close();
            page = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// The page a navigation of the page itself wants to go to: the client may take it over, else it loads.
        /// Without a client the URL goes to another app, as Android does.
        /// </summary>
        internal void NavigateFromPage(string url)
        {
            if (WebViewClient == null)
            {
                Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)).AddFlags(ActivityFlags.NewTask));
                return;
            }
            if (!WebViewClient.ShouldOverrideUrlLoading(this, new WebResourceRequest(Android.Net.Uri.Parse(url))))
            {
                Load(url);
            }
        }

        internal void Console(ConsoleMessage message)
        {
            if (WebChromeClient == null || !WebChromeClient.OnConsoleMessage(message))
            {
                Log.Info("chromium", $"[INFO:CONSOLE({message.LineNumber()})] \"{message.Message()}\", source: {message.SourceId()} ({message.LineNumber()})");
            }
        }

        private WebPage CurrentPage()
        {
            if (page == null)
            {
                page = new WebPage(this, "about:blank", interfaces, Settings.JavaScriptEnabled);
            }
            return page;
        }

        private void Load(string url)
        {
            page?.Close();
            Url = url;
            page = new WebPage(this, url, interfaces, Settings.JavaScriptEnabled);
            WebViewClient?.OnPageStarted(this, url, null);
            page.Load();
            if (page != null && page.Url == url)
            {
                WebViewClient?.OnPageFinished(this, url);
            }
        }

        private sealed class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
        {
            public WebResourceRequest(Android.Net.Uri url)
            {
                Url = url;
            }

            public Android.Net.Uri Url { get; }
        }

        private sealed class ChooserParams : WebChromeClient.FileChooserParams
        {
            public override string Title => null;
        }

        /// <summary>
        /// Hands the chosen files to the page that asked, once.
        /// </summary>
        private sealed class FileChooserCallback : Java.Lang.Object, IValueCallback
        {
            private readonly WebView view;
            private readonly WebPage asker;
            private bool answered;

            public FileChooserCallback(WebView view, WebPage asker)
            {
                this.view = view;
                this.asker = asker;
            }

            public void OnReceiveValue(Java.Lang.Object value)
            {
                if (answered)
                {
                    throw new Java.Lang.IllegalStateException("Duplicate showFileChooser result");
                }
                answered = true;
                string[] paths = null;
                if (value is Java.Lang.JavaArray array)
                {
                    paths = Array.ConvertAll(array.Items, item => item is Android.Net.Uri uri ? ContentFiles.PathOf(uri) ?? uri.ToString() : item?.ToString());
                }
                Looper.PostToMain(() =>
                {
                    if (view.page == asker)
                    {
                        asker.DeliverFileChooserResult(paths);
                    }
                });
            }
        }
    }
}
