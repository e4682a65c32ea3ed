/*
 * A chrome client for the editor web view that keeps the base console logging and hands
 * file-chooser requests to the editor activity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Controls;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Services;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.WebClients
{
    public class EditorChromeClient : HmiWebViewChromeClient
    {     
        private IEditorWebViewActivity editorWebViewActivity;
        /// <summary>
        /// Returning true tells the WebView the request has been taken, so the callback passed to
        /// LoadImages is the one the page waits on for the chosen files.
        /// </summary>
        public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            editorWebViewActivity.LoadImages(filePathCallback);
            return true;
        }
        public static int FILECHOOSER_RESULTCODE = 1;
        public EditorChromeClient(IEditorWebViewActivity activity, string name):base(name)
        {
            editorWebViewActivity = activity;
        }

        
    }
}
