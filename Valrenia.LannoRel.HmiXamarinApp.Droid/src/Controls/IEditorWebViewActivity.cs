/*
 * Contract for an activity that loads images and returns them through a WebView value callback.
 */
using Android.Webkit;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Controls
{
    public interface IEditorWebViewActivity
    {
        void LoadImages(IValueCallback filePathCallback);
    }
}
