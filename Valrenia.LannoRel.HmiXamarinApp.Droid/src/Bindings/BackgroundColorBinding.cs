/*
 * Binding target that paints a View's background from a bound System.Drawing.Color, converting it
 * to an Android Color through its packed ARGB integer.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.Bindings.Target;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Bindings
{
    public class BackgroundColorBinding : MvxConvertingTargetBinding
    {
        public BackgroundColorBinding(View target) : base(target)
        {
        }

        public override Type TargetType => typeof(View);

        protected override void SetValueImpl(object target, object value)
        {
            var targetView = target as View;
            // Null or non-Color values are ignored, leaving the current background unchanged.
            if (targetView != null && value is System.Drawing.Color)
            {
                var colorValue = (System.Drawing.Color)value;
                targetView.SetBackgroundColor(new Color(colorValue.ToArgb()));
            }
        }
    }
}
