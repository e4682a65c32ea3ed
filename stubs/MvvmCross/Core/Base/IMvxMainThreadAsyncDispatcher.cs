// Stands in for MvvmCross.Base.IMvxMainThreadAsyncDispatcher of MvvmCross: runs work on the UI thread.
using System;
using System.Threading.Tasks;

namespace MvvmCross.Base
{
    /// <summary>
    /// The platform's UI thread. The setup registers one (see MvxSetup.CreateMainThreadDispatcher).
    /// </summary>
    public interface IMvxMainThreadAsyncDispatcher
    {
        bool IsOnMainThread { get; }

        /// <summary>
        /// Runs the action at once when already on the main thread, else posts it there. The task
        /// ends when the action has run.
        /// </summary>
        Task ExecuteOnMainThreadAsync(Action action);

        Task ExecuteOnMainThreadAsync(Func<Task> action);
    }
}
