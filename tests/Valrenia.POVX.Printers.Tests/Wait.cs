using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// Storage and printers share one sqlite file and static caches, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valrenia.POVX.Printers.Tests
{
    internal static class Wait
    {
        public static readonly TimeSpan Limit = TimeSpan.FromSeconds(20);

        /// <summary>The sqlite file of the storage (documents folder) goes to a fresh temporary home.</summary>
        [ModuleInitializer]
        internal static void UseTemporaryHome()
        {
            var home = Path.Combine(Path.GetTempPath(), "povx-printers-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
        }

        /// <summary>Polls a condition until it holds, failing after the limit.</summary>
        public static async Task Until(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > Limit) throw new TimeoutException("Timed out waiting for " + what);
                await Task.Delay(25);
            }
        }
    }

    /// <summary>
    /// Stands in for the app's main thread context (Application.SynchronizationContext): one thread
    /// runs the posted work in order.
    /// </summary>
    internal sealed class MainThreadContext : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback, object)> work = new BlockingCollection<(SendOrPostCallback, object)>();

        public MainThreadContext()
        {
            new Thread(() => { foreach (var (callback, state) in work.GetConsumingEnumerable()) callback(state); }) { IsBackground = true }.Start();
        }

        public override void Post(SendOrPostCallback d, object state) => work.Add((d, state));
    }
}
