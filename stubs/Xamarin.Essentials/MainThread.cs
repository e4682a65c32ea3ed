// Stands in for Xamarin.Essentials.MainThread: runs code on Android's main thread through the Application's SynchronizationContext.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        private static SynchronizationContext Main => Android.App.Application.SynchronizationContext;

        /// <summary>
        /// True on the looper's thread when the host runs one, else on a thread whose context is the
        /// main one.
        /// </summary>
        public static bool IsMainThread => AndroidHost.Ui.Looper.Main is { } looper
            ? looper.IsCurrentThread
            : SynchronizationContext.Current is { } current && current == Main;

        /// <summary>
        /// Runs the action now when already on the main thread, else posts it there.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                Main.Post(_ => action(), null);
            }
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            return InvokeOnMainThreadAsync(() =>
            {
                action();
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Completes when the task the function returns completes; its exception goes to the task.
        /// </summary>
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            if (IsMainThread)
            {
                try
                {
                    return funcTask();
                }
                catch (Exception e)
                {
                    return Task.FromException(e);
                }
            }
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Main.Post(async _ =>
            {
                try
                {
                    await funcTask();
                    done.SetResult(true);
                }
                catch (OperationCanceledException)
                {
                    done.SetCanceled();
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            return done.Task;
        }
    }
}
