// Stands in for MvvmCross.Binding.Bindings.Target.MvxConvertingTargetBinding (and its generic form) of MvvmCross: a target binding that fits values to its TargetType.
using MvvmCross.Binding.ExtensionMethods;

namespace MvvmCross.Binding.Bindings.Target
{
    public abstract class MvxConvertingTargetBinding : MvxTargetBinding
    {
        protected MvxConvertingTargetBinding(object target) : base(target)
        {
        }

        /// <summary>
        /// The value is converted to TargetType where a conversion exists (else passed as it is)
        /// and handed to SetValueImpl; nothing happens once the target is gone.
        /// </summary>
        public override void SetValue(object value)
        {
            var target = Target;
            if (target == null)
            {
                return;
            }

            SetValueImpl(target, TargetType.MakeSafeValue(value));
        }

        protected abstract void SetValueImpl(object target, object value);
    }

    public abstract class MvxConvertingTargetBinding<TTarget, TValue> : MvxConvertingTargetBinding where TTarget : class
    {
        protected MvxConvertingTargetBinding(TTarget target) : base(target)
        {
        }

        public override System.Type TargetType => typeof(TValue);

        protected sealed override void SetValueImpl(object target, object value)
        {
            SetValueImpl((TTarget)target, (TValue)value);
        }

        protected abstract void SetValueImpl(TTarget target, TValue value);
    }
}
