// Stands in for AndroidX.CardView.Widget.CardView of Xamarin.AndroidX.CardView: a frame (its corners and shadow are not drawn).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace AndroidX.CardView.Widget
{
    public partial class CardView : FrameLayout
    {
        public CardView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected CardView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}
