// Stands in for MvvmCross's Android Text target bindings (MvxTextViewTextTargetBinding, MvxEditTextTextTargetBinding; no type the app names): TextView.Text, two-way for EditText.
using System;
using Android.Widget;
using MvvmCross.Binding;

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>
    /// Values become text (null: empty); text the user types goes back through TextChanged when
    /// the binding is two-way (EditText's default).
    /// </summary>
    internal sealed class MvxTextViewTextTargetBinding : MvxAndroidTargetBinding
    {
        private readonly MvxBindingMode _defaultMode;
        private TextView _subscribed;

        public MvxTextViewTextTargetBinding(TextView target, MvxBindingMode defaultMode)
            : base(target)
        {
            _defaultMode = defaultMode;
        }

        public override Type TargetType => typeof(string);

        public override MvxBindingMode DefaultMode => _defaultMode;

        protected override void SetValueImpl(object target, object value)
        {
            var textView = (TextView)target;
            var text = (string)value ?? string.Empty;
            if (textView.Text != text)
            {
                textView.Text = text;
            }
        }

        public override void SubscribeToEvents()
        {
            if (_subscribed == null && Target is TextView textView)
            {
                _subscribed = textView;
                textView.TextChanged += OnTextChanged;
            }
        }

        private void OnTextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            if (Target is TextView textView)
            {
                FireValueChanged(textView.Text);
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _subscribed != null)
            {
                _subscribed.TextChanged -= OnTextChanged;
                _subscribed = null;
            }

            base.Dispose(isDisposing);
        }
    }
}
