// Stands in for Android.Widget.Toast of Mono.Android: a shown toast is recorded for the host's screen print.
using Android.Content;
using AndroidHost.Ui;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0
    }

    public partial class Toast : Java.Lang.Object
    {
        private Toast(string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        public string Text { get; }

        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text, duration);
        }

        public void Show()
        {
            Records.AddToast(Text);
        }
    }
}
