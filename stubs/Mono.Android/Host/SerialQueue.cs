// Stands in for a single event thread (Android's binder thread, a device's processor): work runs one item after the other.
using System;
using System.Threading.Tasks;

namespace AndroidHost.Radio
{
    internal sealed class SerialQueue
    {
        private readonly object sync = new object();
        private Task tail = Task.CompletedTask;

        public void Post(Action action)
        {
            lock (sync)
            {
                tail = tail.ContinueWith(_ =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.WriteLine("Callback failed: " + e);
                    }
                }, TaskScheduler.Default);
            }
        }
    }
}
