// Stands in for MvvmCross.Commands (IMvxCommand, IMvxCommand<T>, IMvxAsyncCommand, IMvxAsyncCommand<T>) of MvvmCross: command interfaces.
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();

        void Execute();
    }

    public interface IMvxCommand<in T> : IMvxCommand
    {
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
    }

    public interface IMvxAsyncCommand<in T> : IMvxCommand<T>
    {
    }
}
