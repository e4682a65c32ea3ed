// Stands in for MvvmCross.Platforms.Android.Binding.Target.MvxAndroidTargetBinding (and MvxAndroidTargetBinding<TTarget, TValue>) of MvvmCross: base classes of target bindings onto Android views.
using MvvmCross.Binding.Bindings.Target;

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>
    /// A target binding on an Android view: values are fitted to TargetType and handed to
    /// SetValueImpl while the view is bound.
    /// </summary>
    public abstract class MvxAndroidTargetBinding : MvxConvertingTargetBinding
    {
        protected MvxAndroidTargetBinding(object target)
            : base(target)
        {
        }
    }

    public abstract class MvxAndroidTargetBinding<TTarget, TValue> : MvxConvertingTargetBinding<TTarget, TValue> where TTarget : class
    {
        protected MvxAndroidTargetBinding(TTarget target)
            : base(target)
        {
        }
    }
}
