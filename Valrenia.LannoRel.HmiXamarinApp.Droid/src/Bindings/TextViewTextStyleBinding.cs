/*
 * Applies a bound TypefaceStyle, such as Bold from SelectedToBoldConverter, to a TextView,
 * deriving the new typeface from its current one so the font family is kept.
 */
using Android.Graphics;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Bindings
{
    public sealed class TextViewTextStyleBinding : MvxAndroidTargetBinding<TextView, TypefaceStyle>
    {
        public TextViewTextStyleBinding(TextView textView) : base(textView)
        {
        }
        protected override void SetValueImpl(TextView textView, TypefaceStyle textStyle)
        {
            textView.SetTypeface(Typeface.Create(textView.Typeface, textStyle), textStyle);
        }
    }
}
