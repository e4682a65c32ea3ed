/*
 * Binding target that sets a TextView's text color from a bound System.Drawing.Color, converting
 * it to an Android Color through its packed ARGB integer.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.Bindings.Target;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Bindings
{
    public class TextViewTextColorBinding : MvxConvertingTargetBinding
    {
        public TextViewTextColorBinding(TextView target) : base(target)
        {
        }

        public override Type TargetType => typeof(TextView);

        protected override void SetValueImpl(object target, object value)
        {
            var targetView = target as TextView;
            // Null or non-Color values are ignored, leaving the current text color as it was.
            if (targetView != null && value is System.Drawing.Color)
            {
                var colorValue = (System.Drawing.Color)value;
                targetView.SetTextColor(new Color(colorValue.ToArgb()));
            }
        }
    }
}
