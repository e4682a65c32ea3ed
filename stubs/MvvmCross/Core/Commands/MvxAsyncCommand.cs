// Stands in for MvvmCross.Commands.MvxAsyncCommand / MvxAsyncCommand<T> of MvvmCross: commands running a task.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.Commands
{
    /// <summary>
    /// Unless concurrent executions are allowed, the command cannot execute while a run is going
    /// on. Execute does not wait; an exception from the task is thrown on the caller's
    /// SynchronizationContext (the platform's loop reports it).
    /// </summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private readonly bool _allowConcurrentExecutions;
        private int _running;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions)
        {
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public bool IsRunning => Volatile.Read(ref _running) > 0;

        protected bool CanRunNow => _allowConcurrentExecutions || !IsRunning;

        protected async Task Run(Func<Task> execution)
        {
            Interlocked.Increment(ref _running);
            RaiseCanExecuteChanged();
            try
            {
                await execution();
            }
            finally
            {
                Interlocked.Decrement(ref _running);
                RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Execute starts a run only through this path, which does not wait for it. MvvmCross's
        /// async commands also offer ExecuteAsync, which returns a task that callers can await, and
        /// Cancel, which works through a CancellationToken; this stub has neither.
        /// </summary>
        protected async void RunWithoutWaiting(Func<Task> execution)
        {
            await Run(execution);
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute()
        {
            return CanRunNow && (_canExecute == null || _canExecute());
        }

        public bool CanExecute(object parameter)
        {
            return CanExecute();
        }

        public void Execute()
        {
            if (CanExecute())
            {
                RunWithoutWaiting(_execute);
            }
        }

        public void Execute(object parameter)
        {
            Execute();
        }
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter)
        {
            return CanRunNow && (_canExecute == null || _canExecute(parameter));
        }

        public bool CanExecute(object parameter)
        {
            return CanExecute(ToParameter<T>(parameter));
        }

        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
            {
                RunWithoutWaiting(() => _execute(parameter));
            }
        }

        public void Execute(object parameter)
        {
            Execute(ToParameter<T>(parameter));
        }

        public void Execute()
        {
            Execute(default(T));
        }
    }
}
