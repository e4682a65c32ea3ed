/*
 * Tears down a WebView: it stops loading, drops history and the in-memory cache, loads
 * about:blank, disposes the view and forces a garbage collection. An ObjectDisposedException from
 * an already disposed view is ignored.
 */
using Android.Webkit;
using System;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Dependencies
{
    public static class DroidExtensions
    {
        public static void DestroyWebView(this WebView webView)
        {
            if (webView is null)
                return;

            try
            {
                webView.StopLoading();
                webView.ClearHistory();
                // With false, Android clears only the RAM cache and leaves the disk cache files.
                webView.ClearCache(false);
                webView.LoadUrl("about:blank");
                webView.Dispose();
                webView = null;
                GC.Collect();
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
