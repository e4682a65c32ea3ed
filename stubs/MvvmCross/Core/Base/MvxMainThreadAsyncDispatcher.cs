// Stands in for MvvmCross.Base.MvxMainThreadAsyncDispatcher of MvvmCross: the UI thread seen through its SynchronizationContext.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.Base
{
    public class MvxMainThreadAsyncDispatcher : IMvxMainThreadAsyncDispatcher
    {
        private readonly SynchronizationContext _context;

        /// <summary>
        /// The main thread is the one running the given context. Without a context every thread
        /// counts as the main thread and work runs where it is asked for.
        /// </summary>
        public MvxMainThreadAsyncDispatcher(SynchronizationContext context)
        {
            _context = context;
        }

        public virtual bool IsOnMainThread => _context == null || SynchronizationContext.Current == _context;

        public Task ExecuteOnMainThreadAsync(Action action)
        {
            return ExecuteOnMainThreadAsync(() =>
            {
                action();
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// An exception from posted work faults the task and is also thrown on the main thread, so
        /// the platform's loop reports it as it reports any other.
        /// </summary>
        public virtual Task ExecuteOnMainThreadAsync(Func<Task> action)
        {
            if (IsOnMainThread)
            {
                return action();
            }

            var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            _context.Post(async _ =>
            {
                try
                {
                    await action();
                    done.SetResult();
                }
                catch (Exception exception)
                {
                    done.SetException(exception);
                    throw;
                }
            }, null);
            return done.Task;
        }
    }
}
