/*
 * Hides the soft keyboard either for whatever view has focus in an activity's window or for a
 * given view, by passing that view's window token to the input method manager.
 */
using Android.App;
using Android.Content;
using Android.Views.InputMethods;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Utils
{
    public class DroidUtils
    {
        public static void HideKeyboard(Activity activity)
        {
            if (activity != null)
            {
                var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
                // With nothing focused there is no window token to pass, so the call returns
                // without doing anything.
                if (activity.Window.CurrentFocus == null)
                {
                    return;
                }
                inputMethodManager.HideSoftInputFromWindow(activity.Window.CurrentFocus.WindowToken, HideSoftInputFlags.None);
            }
        }

        public static void HideKeyboard(Android.Views.View view, Context context)
        {
            // A null view is ignored; the context must not be null.
            if (view != null)
            {
                var inputMethodManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
            }
        }
    }
}
