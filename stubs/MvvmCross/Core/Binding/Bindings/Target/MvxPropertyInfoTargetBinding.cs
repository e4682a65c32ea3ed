// Stands in for MvvmCross.Binding.Bindings.Target.MvxPropertyInfoTargetBinding of MvvmCross: a binding onto a plain C# property.
using System;
using System.Reflection;
using MvvmCross.Binding.Attributes;
using MvvmCross.Logging;

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxPropertyInfoTargetBinding : MvxConvertingTargetBinding
    {
        private IDisposable _changeSubscription;

        public MvxPropertyInfoTargetBinding(object target, PropertyInfo targetProperty) : base(target)
        {
            TargetProperty = targetProperty;
        }

        protected PropertyInfo TargetProperty { get; }

        public override Type TargetType => TargetProperty.PropertyType;

        protected override void SetValueImpl(object target, object value)
        {
            // A value that does not fit is logged and skipped here; MvvmCross's class sets it
            // through reflection, which throws.
            if (value == null ? TargetType.IsValueType : !TargetType.IsInstanceOfType(value))
            {
                MvxLog.Warning($"Binding {target.GetType().Name}.{TargetProperty.Name}: '{value}' does not fit {TargetType.Name}");
                return;
            }

            MvxReflection.SetValue(TargetProperty, target, value);
        }

        /// <summary>
        /// Values go back to the source when the target raises a "&lt;Property&gt;Changed" or
        /// "&lt;Property&gt;Change" event (TextChanged, CheckedChange ...).
        /// </summary>
        public override void SubscribeToEvents()
        {
            var target = Target;
            if (target == null || _changeSubscription != null)
            {
                return;
            }

            // MvvmCross's plain property binding does not listen for change events itself; other
            // target binding classes do that there.
            var changeEvent = MvxReflection.FindEvent(target.GetType(), TargetProperty.Name + "Changed")
                ?? MvxReflection.FindEvent(target.GetType(), TargetProperty.Name + "Change");
            if (changeEvent == null)
            {
                MvxLog.Warning($"Binding {target.GetType().Name}.{TargetProperty.Name}: no change event, so no value goes back to the source");
                return;
            }

            _changeSubscription = MvxReflection.Subscribe(target, changeEvent, _ =>
            {
                if (Target != null)
                {
                    FireValueChanged(MvxReflection.GetValue(TargetProperty, Target));
                }
            });
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _changeSubscription?.Dispose();
                _changeSubscription = null;
                var target = Target;
                if (target != null && TargetProperty.IsDefined(typeof(MvxSetToNullAfterBindingAttribute), true))
                {
                    MvxReflection.SetValue(TargetProperty, target, null);
                }
            }

            base.Dispose(isDisposing);
        }
    }
}
