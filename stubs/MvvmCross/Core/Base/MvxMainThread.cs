// Stands in for MvvmCross's internal main-thread marshalling (no public MvvmCross type): used by view models, commands and navigation.
using System;
using System.Threading.Tasks;

namespace MvvmCross.Base
{
    internal static class MvxMainThread
    {
        /// <summary>
        /// Runs the action on the registered main thread, or where it is when no dispatcher is
        /// registered (before setup) or the caller already is on it.
        /// </summary>
        public static Task Run(Action action)
        {
            if (Mvx.IoCProvider.TryResolve<IMvxMainThreadAsyncDispatcher>(out var dispatcher) && !dispatcher.IsOnMainThread)
            {
                return dispatcher.ExecuteOnMainThreadAsync(action);
            }

            action();
            return Task.CompletedTask;
        }

        public static async Task<T> Run<T>(Func<Task<T>> action)
        {
            if (!Mvx.IoCProvider.TryResolve<IMvxMainThreadAsyncDispatcher>(out var dispatcher) || dispatcher.IsOnMainThread)
            {
                return await action();
            }

            var result = default(T);
            await dispatcher.ExecuteOnMainThreadAsync(async () => result = await action());
            return result;
        }
    }
}
