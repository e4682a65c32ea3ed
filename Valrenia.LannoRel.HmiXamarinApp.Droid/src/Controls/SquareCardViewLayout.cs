/*
 * A card view that measures its height with the width's spec, so under an exact width it comes out
 * square: a width of exactly 300 pixels gives a height spec of exactly 300 pixels.
 */
using Android.Content;
using Android.Util;
using AndroidX.CardView.Widget;
using Java.Util;
using System;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Controls
{
    public class SquareCardViewLayout : CardView
    {
        protected SquareCardViewLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public SquareCardViewLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, widthMeasureSpec);
        }
    }
}
