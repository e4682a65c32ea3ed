/*
 * Extends the bridge client for the main view. When a page whose URL contains index.html finishes
 * loading, it starts the JS app with the catalog repository. The callback runs the script it is
 * given and then opens any project received earlier from a file intent.
 */
using Android.Webkit;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using MaterialCatalog.Database;
using MvvmCross;
using System;
using Valrenia.LannoRel.HmiXamarinApp.Core.Managers.Catalog;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.WebClients
{
    public class MainViewWebViewClient : JSBridgeWebViewClient
    {
        private readonly CatalogRepository repository;
        private readonly JSApp jsApp;
        public MainViewWebViewClient() : base()
        {
            this.repository = Mvx.IoCProvider.Resolve<CatalogRepository>();
            jsApp = Mvx.IoCProvider.Resolve<JSApp>();
        }
        public override void OnPageFinished(WebView webView, string url)
        {
            base.OnPageFinished(webView, url);

            if (url.Contains("index.html"))
            {
                jsApp.Start(repository, code =>
                {
                    _jsExecute.RunJs(code);
                    RemoteCacheClient();
                    return true;
                });
            }
        }

        /// <summary>
        /// Does nothing when no received project is waiting. Because it is async void, callers
        /// cannot await the open.
        /// </summary>
        internal static async void RemoteCacheClient()
        {
            if (RecivedDataContext.Current.IsPresent)
            {
                await RecivedDataContext.Current.OpenRecivedProject();
            }
        }
    }
}
