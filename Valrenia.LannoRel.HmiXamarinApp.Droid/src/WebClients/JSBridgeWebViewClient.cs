/*
 * A base WebView client for pages that use the JS bridge. It decides which link navigations leave
 * the WebView for other apps. After each page finishes loading, it injects window.pushToNative,
 * which turns its argument into JSON and calls SendMessageToXCore on the object the page sees as
 * JSBridge.
 */
using System;
using Android.Annotation;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using MvvmCross;
using MvvmCross.Logging;
using Xamarin.Essentials;
using Intent = Android.Content.Intent;
using Uri = Android.Net.Uri;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.WebClients
{
    // ReSharper disable twice UseObjectOrCollectionInitializer
    public class JSBridgeWebViewClient : WebViewClient
    {
        protected readonly IJSExecute _jsExecute;
        protected const string JavaScriptFunction = "window.pushToNative = function(data){JSBridge.SendMessageToXCore(JSON.stringify(data));};";
     
        public JSBridgeWebViewClient() : base()
        {
            _jsExecute = Mvx.IoCProvider.Resolve<IJSExecute>();
        }

        /// <summary>
        /// This older overload takes a string. Both overloads route to UrlHandle, so links are
        /// handled the same way on every API level.
        /// </summary>
        [Obsolete("deprecation")]
        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return UrlHandle(url);
        }

        [TargetApi(Value = (int)BuildVersionCodes.N)]
        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest url)
        {
            return UrlHandle(url.Url.ToString());
        }
        /// <summary>
        /// Returning true stops the WebView from loading the URL; false lets it load the URL
        /// itself. Null or empty URLs are blocked, and only http, https, mailto and callto links
        /// are taken over.
        /// </summary>
        bool UrlHandle(string url)
        {
            if (string.IsNullOrEmpty(url)) return true;

            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                Intent openWebsite = new Intent(Intent.ActionView);
                openWebsite.SetData(Uri.Parse(url));
                // The application context is not an activity, so starting an activity from it
                // needs NewTask.
                openWebsite.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(openWebsite);
                return true;
            }
            if (url.StartsWith("mailto:"))
            {
                try
                {
                    url = url.Replace("mailto:", "");

                    Intent email = new Intent(Intent.ActionSend);
                    email.SetType("application/octet-stream");
                    email.SetFlags(ActivityFlags.NewTask);
                    // Only the text before any '?' is kept, so mailto:name?subject=x gives the
                    // recipient name and drops the query.
                    email.PutExtra(Intent.ExtraEmail, new[] { url.Split('?')[0] });
                    Application.Context.StartActivity(email);
                }
                catch (Exception ex)
                {
                    LannorelLogger.Instance.Error(ex.Message);
                }

                return true;
            }


            if (url.StartsWith("callto:"))
            {
                try
                {
                    // callto: becomes tel:, so the dialler opens with the number filled in without
                    // placing the call.
                    url = url.Replace("callto:", "tel:");

                    var uri = Uri.Parse(url);

                    var intent = new Intent(Intent.ActionDial, uri);
                    intent.SetFlags(ActivityFlags.NewTask);

                    Application.Context.StartActivity(intent);
                }
                catch (Exception ex)
                {
                    LannorelLogger.Instance.Error(ex.Message);

                }

                return true;
            }

            return false;
        }
        
        public override void OnPageFinished(WebView webView, string url)
        {
            base.OnPageFinished(webView, url);
            // This runs after every page load, because each new page starts without the function.
            _jsExecute.RunJs(JavaScriptFunction);
        }
    }
}
