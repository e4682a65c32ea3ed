// Stands in for AndroidX.CoordinatorLayout.Widget.CoordinatorLayout of Xamarin.AndroidX.CoordinatorLayout: a container (snackbars show in it).
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.CoordinatorLayout.Widget
{
    public partial class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context)
            : base(context)
        {
        }

        public CoordinatorLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }
}
