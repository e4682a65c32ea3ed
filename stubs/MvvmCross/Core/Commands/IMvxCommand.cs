// Stands in for MvvmCross.Commands (IMvxCommand, IMvxCommand<T>, IMvxAsyncCommand, IMvxAsyncCommand<T>) of MvvmCross: command interfaces.
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();

        void Execute();

        bool CanExecute();
    }

    public interface IMvxCommand<in T> : IMvxCommand
    {
        void Execute(T parameter);

        bool CanExecute(T parameter);
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        bool IsRunning { get; }

        Task ExecuteAsync(object parameter = null);
    }

    public interface IMvxAsyncCommand<in T> : IMvxCommand<T>
    {
        bool IsRunning { get; }

        Task ExecuteAsync(T parameter);
    }
}
