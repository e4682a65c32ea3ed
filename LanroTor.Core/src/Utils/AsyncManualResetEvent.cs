/*
 * An awaitable reset event: WaitAsync hands out the current TaskCompletionSource's task, Set
 * completes it for all waiters, and Reset swaps in a fresh source so later waiters block again.
 */
using System.Threading;
using System.Threading.Tasks;

namespace LanroTor.Core.Utils
{
    /// <summary>
    /// A drop-in replacement (almost) for ManualResetEvent, except that it does not support WaitOne().
    /// </summary>
    public class AsyncManualResetEvent
    {
        private volatile TaskCompletionSource<bool> m_tcs =
            new TaskCompletionSource<bool>();

        public Task WaitAsync() 
        {
            return m_tcs.Task;
        }

        public void Set()
        {
            m_tcs.TrySetResult(true);
        }

        public void Reset()
        {
            // Only a completed source is replaced; the compare-exchange retries if another thread
            // swapped m_tcs in the meantime, and a source that is not yet completed already counts
            // as reset.
            while (true)
            {
                var tcs = m_tcs;
                if(!tcs.Task.IsCompleted ||
                   Interlocked.CompareExchange(ref m_tcs, new TaskCompletionSource<bool>(), tcs) == tcs)
                    return;
            }
        }
    }
}
