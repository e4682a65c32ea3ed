/*
 * A scroll view that, on any device other than a phone, is measured with an AtMost limit of
 * maxHeight pixels, so it grows with its content up to that height and scrolls beyond it. On
 * phones the parent's height spec passes through unchanged.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Controls
{
    public class MaxHeightScrollView : ScrollView
    {
        private int maxHeight;
        private int defaultHeight = 560;
        public MaxHeightScrollView(Context context) : base(context)
        {

        }
        public MaxHeightScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // IsInEditMode is true in the layout designer preview, where the resource lookup is
            // skipped.
            if (!IsInEditMode)
            {
                Init(context, attrs);
            }
        }
        public MaxHeightScrollView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (!IsInEditMode)
            {
                Init(context, attrs);
            }
        }
        private void Init(Context context, IAttributeSet attrs)
        {
            // maxHeight is set only when layout attributes exist; the one-argument constructor
            // leaves it at 0, which on non-phone devices caps the measured height at 0.
            if (attrs != null)
            {
                maxHeight = (int)context.Resources.GetDimension(Resource.Dimension.min_max_height_container);
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (DeviceInfo.Idiom != DeviceIdiom.Phone)
            {
                heightMeasureSpec = MeasureSpec.MakeMeasureSpec(maxHeight, MeasureSpecMode.AtMost);
            }
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }
    }
}
