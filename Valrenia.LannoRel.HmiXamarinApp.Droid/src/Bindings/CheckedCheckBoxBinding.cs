/*
 * Binds an ICommand to a CheckBox so each check-state change executes the command with the new
 * checked state as a boolean parameter. The command arrives through SetValueImpl, and the handler
 * is detached on dispose.
 */
using System;
using System.Windows.Input;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Bindings
{

    public class CheckedCheckBoxBinding : MvxAndroidTargetBinding
    {
        protected CheckBox View => (CheckBox)Target;
        private ICommand _command;
        public CheckedCheckBoxBinding(CheckBox view) : base(view)
        {
            view.CheckedChange += CheckBoxOnCheckedChange;
        }

        private void CheckBoxOnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Until a command is bound, or when the bound value was not an ICommand and so became
            // null in SetValueImpl, check changes are ignored.
            if (_command == null) return;
            var isChecked = e.IsChecked;
            _command.Execute(isChecked);
        }

        protected override void SetValueImpl(object target, object value)
        {
            _command = value as ICommand;
        }

        public override MvvmCross.Binding.MvxBindingMode DefaultMode => MvvmCross.Binding.MvxBindingMode.OneWay;

        public override Type TargetType
        {
            get
            {
                return typeof(ICommand);
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                var view = View;
                if (view != null)
                {
                    // Removing the handler drops the view's reference back to this binding.
                    view.CheckedChange -= CheckBoxOnCheckedChange;
                }
            }
            base.Dispose(isDisposing);
        }
    }
}
