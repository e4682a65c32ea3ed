// Stands in for MvvmCross's Android ImageView and ProgressBar target bindings (DrawableId, Bitmap, Progress; no type the app names).
using System;
using Android.Graphics;
using Android.Widget;

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>"DrawableId": a drawable resource id; 0 or less shows nothing.</summary>
    internal sealed class MvxImageViewDrawableIdTargetBinding : MvxAndroidTargetBinding
    {
        public MvxImageViewDrawableIdTargetBinding(ImageView target)
            : base(target)
        {
        }

        public override Type TargetType => typeof(int);

        protected override void SetValueImpl(object target, object value)
        {
            var imageView = (ImageView)target;
            var id = value is int number ? number : 0;
            if (id > 0)
            {
                imageView.SetImageResource(id);
            }
            else
            {
                imageView.SetImageDrawable(null);
            }
        }
    }

    /// <summary>"Bitmap": the bitmap to show (null: nothing).</summary>
    internal sealed class MvxImageViewBitmapTargetBinding : MvxAndroidTargetBinding
    {
        public MvxImageViewBitmapTargetBinding(ImageView target)
            : base(target)
        {
        }

        public override Type TargetType => typeof(Bitmap);

        protected override void SetValueImpl(object target, object value)
        {
            ((ImageView)target).SetImageBitmap(value as Bitmap);
        }
    }

    internal sealed class MvxProgressBarProgressTargetBinding : MvxAndroidTargetBinding
    {
        public MvxProgressBarProgressTargetBinding(ProgressBar target)
            : base(target)
        {
        }

        public override Type TargetType => typeof(int);

        protected override void SetValueImpl(object target, object value)
        {
            ((ProgressBar)target).Progress = value is int progress ? progress : 0;
        }
    }
}
