// Stands in for Android's main looper (android.os.Looper and the UI thread): one thread "main" runs the app's messages one after the other.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;

namespace AndroidHost.Ui
{
    /// <summary>
    /// The UI thread. Only the host starts it (Looper.Start()); its SynchronizationContext then becomes
    /// Android.App.Application.SynchronizationContext, so awaits in lifecycle methods resume on it.
    /// An exception escaping a message goes to AndroidEnvironment.UnhandledExceptionRaiser, is printed to
    /// stderr as "FATAL EXCEPTION: main" unless a handler marked it handled, and the loop goes on.
    /// </summary>
    public sealed class Looper
    {
        private readonly object sync = new object();
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly Thread thread;
        private readonly LooperSynchronizationContext context;
        private bool running;
        private DateTime lastBusy = DateTime.UtcNow;

        private Looper()
        {
            context = new LooperSynchronizationContext(this);
            thread = new Thread(Loop) { Name = "main", IsBackground = true };
        }

        /// <summary>
        /// The main looper; null until the host starts it.
        /// </summary>
        public static Looper Main { get; private set; }

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        /// <summary>
        /// Starts the UI thread once and installs its context as the app's main-thread context.
        /// </summary>
        public static Looper Start()
        {
            lock (typeof(Looper))
            {
                if (Main == null)
                {
                    var looper = new Looper();
                    Android.App.Application.SynchronizationContext = looper.context;
                    Main = looper;
                    looper.thread.Start();
                }
                return Main;
            }
        }

        public void Post(Action action)
        {
            lock (sync)
            {
                queue.Enqueue(action);
                lastBusy = DateTime.UtcNow;
                Monitor.PulseAll(sync);
            }
        }

        /// <summary>
        /// Queues the action once the delay has passed (Handler.postDelayed).
        /// </summary>
        public void PostDelayed(Action action, int delayMilliseconds)
        {
            if (delayMilliseconds <= 0)
            {
                Post(action);
                return;
            }
            System.Threading.Tasks.Task.Delay(delayMilliseconds).ContinueWith(_ =>
            {
                Post(action);
            }, System.Threading.Tasks.TaskScheduler.Default);
        }

        /// <summary>
        /// Runs the function on the UI thread and waits for its result; on the UI thread it runs at once.
        /// An exception it throws comes back to the caller.
        /// </summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsCurrentThread)
            {
                return function();
            }
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        result = function();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }

        public void Invoke(Action action)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        /// <summary>
        /// Returns true once the queue has been empty and nothing ran for the quiet period, false when the
        /// timeout came first. Delayed messages count once they are due.
        /// </summary>
        public bool WaitIdle(int quietMilliseconds = 200, int timeoutMilliseconds = 30000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (true)
            {
                lock (sync)
                {
                    var quiet = queue.Count == 0 && !running && (DateTime.UtcNow - lastBusy).TotalMilliseconds >= quietMilliseconds;
                    if (quiet)
                    {
                        return true;
                    }
                    if (DateTime.UtcNow >= deadline)
                    {
                        return false;
                    }
                    Monitor.Wait(sync, 10);
                }
            }
        }

        /// <summary>
        /// Posts to the main looper; before the host started one, the action runs on the pool.
        /// </summary>
        internal static void PostToMain(Action action)
        {
            var main = Main;
            if (main != null)
            {
                main.Post(action);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(_ => RunReported(action));
            }
        }

        internal static void PostToMainDelayed(Action action, int delayMilliseconds)
        {
            var main = Main;
            if (main != null)
            {
                main.PostDelayed(action, delayMilliseconds);
            }
            else
            {
                System.Threading.Tasks.Task.Delay(delayMilliseconds).ContinueWith(_ => RunReported(action));
            }
        }

        /// <summary>
        /// Runs on the UI thread and waits (the host's calls); without a looper it runs on the caller's thread.
        /// </summary>
        internal static T OnMain<T>(Func<T> function)
        {
            var main = Main;
            return main == null ? function() : main.Invoke(function);
        }

        internal static void OnMain(Action action)
        {
            OnMain<object>(() =>
            {
                action();
                return null;
            });
        }

        internal static bool IsMainThread => Main == null || Main.IsCurrentThread;

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            while (true)
            {
                Action next;
                lock (sync)
                {
                    while (queue.Count == 0)
                    {
                        Monitor.Wait(sync);
                    }
                    next = queue.Dequeue();
                    running = true;
                }
                RunReported(next);
                lock (sync)
                {
                    running = false;
                    lastBusy = DateTime.UtcNow;
                    Monitor.PulseAll(sync);
                }
            }
        }

        private static void RunReported(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                ReportUncaught(e);
            }
        }

        internal static void ReportUncaught(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException { InnerException: { } inner })
            {
                e = inner;
            }
            var handled = false;
            try
            {
                handled = AndroidEnvironment.Raise(e);
            }
            catch (Exception raiserError)
            {
                Console.Error.WriteLine("Unhandled exception raiser failed: " + raiserError);
            }
            if (!handled)
            {
                Console.Error.WriteLine("FATAL EXCEPTION: " + Thread.CurrentThread.Name);
                Console.Error.WriteLine(e);
            }
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper looper;

            public LooperSynchronizationContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                looper.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                looper.Invoke(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
