// Stands in for MvvmCross's Android View target bindings (Visible, Hidden, Visibility, Enabled, Click, LongClick; no type the app names).
using System;
using System.Windows.Input;
using Android.Views;
using MvvmCross.Logging;

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>
    /// "Visible": true (or any non-null non-bool value) shows the view, false/null makes it gone;
    /// "Hidden" the other way round.
    /// </summary>
    internal sealed class MvxViewVisibleTargetBinding : MvxAndroidTargetBinding
    {
        private readonly bool _hidden;

        public MvxViewVisibleTargetBinding(View target, bool hidden)
            : base(target)
        {
            _hidden = hidden;
        }

        public override Type TargetType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            var visible = value is bool b ? b : value != null;
            ((View)target).Visibility = visible != _hidden ? ViewStates.Visible : ViewStates.Gone;
        }
    }

    /// <summary>"Visibility": a ViewStates value, or a bool (true: visible, false: gone).</summary>
    internal sealed class MvxViewVisibilityTargetBinding : MvxAndroidTargetBinding
    {
        public MvxViewVisibilityTargetBinding(View target)
            : base(target)
        {
        }

        public override Type TargetType => typeof(ViewStates);

        protected override void SetValueImpl(object target, object value)
        {
            var view = (View)target;
            switch (value)
            {
                case ViewStates state:
                    view.Visibility = state;
                    break;
                case bool visible:
                    view.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
                    break;
                default:
                    MvxLog.Warning($"Visibility of {view.GetType().Name}: '{value}' is neither a ViewStates nor a bool");
                    break;
            }
        }
    }

    internal sealed class MvxViewEnabledTargetBinding : MvxAndroidTargetBinding
    {
        public MvxViewEnabledTargetBinding(View target)
            : base(target)
        {
        }

        public override Type TargetType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            ((View)target).Enabled = value is bool b && b;
        }
    }

    /// <summary>
    /// A tap runs the command (Execute(null) when CanExecute(null)); while a command is bound the
    /// view is enabled as far as the command can execute.
    /// </summary>
    internal sealed class MvxViewClickTargetBinding : MvxAndroidTargetBinding
    {
        private View _view;
        private ICommand _command;

        public MvxViewClickTargetBinding(View target)
            : base(target)
        {
            _view = target;
            _view.Click += OnClick;
        }

        public override Type TargetType => typeof(ICommand);

        protected override void SetValueImpl(object target, object value)
        {
            if (_command != null)
            {
                _command.CanExecuteChanged -= OnCanExecuteChanged;
            }

            _command = value as ICommand;
            if (value != null && _command == null)
            {
                MvxLog.Warning($"Click of {target.GetType().Name}: {value.GetType().Name} is not an ICommand");
            }

            if (_command != null)
            {
                _command.CanExecuteChanged += OnCanExecuteChanged;
                OnCanExecuteChanged(this, EventArgs.Empty);
            }
        }

        private void OnClick(object sender, EventArgs e)
        {
            var command = _command;
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            var view = _view;
            var command = _command;
            if (view != null && command != null)
            {
                view.Enabled = command.CanExecute(null);
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (_command != null)
                {
                    _command.CanExecuteChanged -= OnCanExecuteChanged;
                    _command = null;
                }

                if (_view != null)
                {
                    _view.Click -= OnClick;
                    _view = null;
                }
            }

            base.Dispose(isDisposing);
        }
    }

    /// <summary>A long press runs the command (and counts as handled when it did).</summary>
    internal sealed class MvxViewLongClickTargetBinding : MvxAndroidTargetBinding
    {
        private View _view;
        private ICommand _command;

        public MvxViewLongClickTargetBinding(View target)
            : base(target)
        {
            _view = target;
            _view.LongClick += OnLongClick;
        }

        public override Type TargetType => typeof(ICommand);

        protected override void SetValueImpl(object target, object value)
        {
            _command = value as ICommand;
        }

        private void OnLongClick(object sender, View.LongClickEventArgs e)
        {
            var command = _command;
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
                e.Handled = true;
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _view != null)
            {
                _view.LongClick -= OnLongClick;
                _view = null;
                _command = null;
            }

            base.Dispose(isDisposing);
        }
    }
}
