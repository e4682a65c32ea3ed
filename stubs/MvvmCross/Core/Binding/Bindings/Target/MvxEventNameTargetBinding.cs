// Stands in for MvvmCross.Binding.Bindings.Target.MvxEventNameTargetBinding of MvvmCross: an event that runs the bound ICommand.
using System;
using System.Reflection;
using System.Windows.Input;
using MvvmCross.Logging;

namespace MvvmCross.Binding.Bindings.Target
{
    /// <summary>
    /// Each time the event is raised, the bound command runs Execute(null) if CanExecute(null).
    /// </summary>
    public class MvxEventNameTargetBinding : MvxTargetBinding
    {
        private readonly IDisposable _subscription;
        private ICommand _command;

        public MvxEventNameTargetBinding(object target, EventInfo targetEvent) : base(target)
        {
            _subscription = MvxReflection.Subscribe(target, targetEvent, _ => Run());
        }

        public override Type TargetType => typeof(ICommand);

        public override void SetValue(object value)
        {
            _command = value as ICommand;
            if (value != null && _command == null)
            {
                MvxLog.Warning($"Binding an event of {Target?.GetType().Name}: {value.GetType().Name} is not an ICommand");
            }
        }

        private void Run()
        {
            var command = _command;
            if (command != null && command.CanExecute(null))
            {
                // The command parameter is always null here; MvvmCross's class can pass the event
                // args as the parameter instead.
                command.Execute(null);
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _subscription.Dispose();
            }

            base.Dispose(isDisposing);
        }
    }
}
