// Stands in for AndroidX.Core.Content.ContextCompat of Xamarin.AndroidX.Core: colours and drawables of the app's resources.
using Android.Content;
using Android.Graphics.Drawables;
using AndroidHost.Ui;

namespace AndroidX.Core.Content
{
    public partial class ContextCompat : Java.Lang.Object
    {
        /// <summary>
        /// The colour as ARGB.
        /// </summary>
        public static int GetColor(Context context, int id)
        {
            return ResourceTable.GetColor(id);
        }

        public static Drawable GetDrawable(Context context, int id)
        {
            return context.Resources.GetDrawable(id);
        }
    }
}
