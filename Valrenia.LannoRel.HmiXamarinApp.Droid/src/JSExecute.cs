/*
 * Runs JavaScript in an Android WebView that is passed in through SetWebView. JsCallback adapts
 * the WebView's value callback to an Action<string>, which receives the result converted to a
 * string.
 */
using System;
using Android.Util;
using Android.Webkit;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Java.Interop;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid
{
    public class JsCallback : Java.Lang.Object, IValueCallback
    {
        readonly Action<string> _callback;

        public JsCallback(Action<string> callback)
        {
            _callback = callback;
        }

        public void OnReceiveValue(Java.Lang.Object result)
        {
            _callback?.Invoke(Convert.ToString(result));
        }
    }
    public class JSExecute : IJSExecute
    {
        WebView _view;
        IValueCallback _resultCallback;

        public void RunJs(string js)
        {
            Log.Verbose("JSExecute", js);
            // Before SetWebView is called, or after it receives anything other than a WebView, the
            // script is only logged.
            _view?.EvaluateJavascript(js, _resultCallback);
        }

        public void SetWebView(object webView)
        {
            _view = webView as WebView;
        }

    }
}
