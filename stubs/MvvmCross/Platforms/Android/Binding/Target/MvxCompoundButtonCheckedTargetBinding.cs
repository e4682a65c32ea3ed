// Stands in for MvvmCross's Android CompoundButton.Checked target binding (MvxCompoundButtonCheckedTargetBinding; no type the app names): two-way Checked.
using System;
using Android.Widget;
using MvvmCross.Binding;

namespace MvvmCross.Platforms.Android.Binding.Target
{
    internal sealed class MvxCompoundButtonCheckedTargetBinding : MvxAndroidTargetBinding
    {
        private CompoundButton _subscribed;

        public MvxCompoundButtonCheckedTargetBinding(CompoundButton target)
            : base(target)
        {
        }

        public override Type TargetType => typeof(bool);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(object target, object value)
        {
            var button = (CompoundButton)target;
            var isChecked = value is bool b && b;
            if (button.Checked != isChecked)
            {
                button.Checked = isChecked;
            }
        }

        public override void SubscribeToEvents()
        {
            if (_subscribed == null && Target is CompoundButton button)
            {
                _subscribed = button;
                button.CheckedChange += OnCheckedChange;
            }
        }

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            FireValueChanged(e.IsChecked);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _subscribed != null)
            {
                _subscribed.CheckedChange -= OnCheckedChange;
                _subscribed = null;
            }

            base.Dispose(isDisposing);
        }
    }
}
