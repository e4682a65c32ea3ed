/*
 * Binds an IMvxCommand to a View's Touch event, executing the command on each touch event without
 * consuming it. Disposing the binding also disposes the view.
 */
using System;
using Android.Views;
using Valrenia.POVX.Logs;
using MvvmCross.Binding;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Bindings
{
    class MvxViewTouchBinding : MvxAndroidTargetBinding

    {
        View _view;
        private IMvxCommand _command;
        public MvxViewTouchBinding(View view) : base(view)
        {
            _view = view;
            _view.Touch += ViewOnTouch;
        }

        private void ViewOnTouch(object sender, View.TouchEventArgs eventArgs)
        {
            // Leaving Handled false lets the view and its other listeners still process the touch;
            // the command runs for every event, including down, move and up.
            eventArgs.Handled = false;
            if (_command != null)
                _command.Execute();
        }

        public override void SetValue(object value)
        {
            // SetValue is overridden, so values land here directly and never reach the empty
            // SetValueImpl; a value that is neither null nor an IMvxCommand throws
            // InvalidCastException.
            _command = (IMvxCommand)value;
        }
        


        protected override void Dispose(bool isDisposing)
        {
            if (!isDisposing)
            {
                return;
            }
            if (_view == null)
            {
                return;
            }

            try
            {
                _view.Touch -= ViewOnTouch;
                _view.Dispose();
            }
            catch (ObjectDisposedException)
            {
                PLog.V($"While disposing MvxViewTouchBinding, try to unsubscribe Touch event of _view view of type " +
                    $"{_view.GetType().Name}, but _view had already disposed");
            }
            finally
            {
                _view = null;
            }
        }

        protected override void SetValueImpl(object target, object value)
        {
        }

        public override Type TargetType
        {
            get
            {
                return typeof(IMvxCommand);
            }
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
    }
}
