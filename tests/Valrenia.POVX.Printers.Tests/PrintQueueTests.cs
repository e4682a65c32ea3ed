/*
 * Runs print jobs through a test printer's print manager and follows them through
 * QueueStatusChanged events. Next and SendTwoPageJob are shared with TestDriverTests. Next must be
 * called before the action that causes the status it waits for. The main test goes through one
 * job's full life, then cancels a second job mid-print, repeats the first job and clears it.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Valrenia.POVX.Printers.Data;
using Valrenia.POVX.Printers.Print;
using Valrenia.POVX.TestDriver.Printers;
using Xunit;

namespace Valrenia.POVX.Printers.Tests
{
    public class PrintQueueTests
    {
        /// <summary>The next queue status (after this call) that matches.</summary>
        internal static Task<QueueStatus> Next(IPrintManager manager, Func<QueueStatus, bool> match)
        {
            var found = new TaskCompletionSource<QueueStatus>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Declared null first so the lambda can refer to itself and unsubscribe on the first
            // match; later events are ignored.
            EventHandler<QueueStatusArgs> handler = null;
            handler = (s, e) =>
            {
                if (!match(e.QueueStatus)) return;
                manager.QueueStatusChanged -= handler;
                found.TrySetResult(e.QueueStatus);
            };
            manager.QueueStatusChanged += handler;
            return found.Task.WaitAsync(Wait.Limit);
        }

        internal static void SendTwoPageJob(IPrintManager manager, PrintJobID id, string metadata = null)
        {
            // Two pages with a cut divider; the job waits for its pages after this call.
            manager.InitPrintJob(id, PrintConfig.New().SetPagesCount(2, SplitLineEnum.Cut).Build());
            // Only the first page carries metadata; TestDriverTests passes its error-simulation
            // strings here.
            manager.AddRasterPage(id, 0, PatternImageSource.Checkers1x1(64, 16), true, metadata);
            manager.AddRasterPage(id, 1, PatternImageSource.BlackFill(64, 16));
        }

        [Fact]
        public async Task TwoPageJobCompletesThenCancelRepeatAndClear()
        {
            var manager = new TestPrinter("TestPrinter Q1", "Q1:00:00:01").GetPrintManager();
            var first = PrintJobID.NewId();
            var states = new ConcurrentQueue<PrintJobState>();
            manager.QueueStatusChanged += (s, e) =>
            {
                // While queued the job is found in Queue; after it leaves the queue it shows up
                // only as LastPrintJob.
                var job = e.QueueStatus.Queue.FirstOrDefault(j => j.Id == first) ?? e.QueueStatus.LastPrintJob;
                if (job?.Id == first) states.Enqueue(job.State);
            };

            // Set up before sending, so the completion status cannot arrive unseen.
            var completed = Next(manager, q => q.Queue.Count == 0 && q.LastPrintJob?.Id == first);
            SendTwoPageJob(manager, first);
            Assert.Equal(PrintJobState.COMPLETED, (await completed).LastPrintJob.State);
            // The first state seen is WAITING_PAGES, recorded before all pages are added.
            Assert.Equal(PrintJobState.WAITING_PAGES, states.First());
            Assert.Contains(PrintJobState.SENDING, states);
            Assert.Equal(PrintJobState.COMPLETED, manager.GetQueueStatus().LastPrintJob.State);

            // A second job cancelled while it prints leaves the queue and the last job as they were.
            var second = PrintJobID.NewId();
            var sending = Next(manager, q => q.Queue.Any(j => j.Id == second && j.State == PrintJobState.SENDING));
            SendTwoPageJob(manager, second);
            await sending;
            // Cancelling removes the job synchronously, as the very next lines check without
            // waiting.
            manager.CancelJob(second);
            Assert.Null(manager.GetJobStatus(second));
            Assert.Empty(manager.GetQueueStatus().Queue);

            // Repeat prints the first job again; clear forgets it.
            var repeated = Next(manager, q => q.Queue.Count == 0 && q.LastPrintJob?.State == PrintJobState.COMPLETED);
            manager.RepeatLastPrintJob();
            // The repeated job is queued synchronously under the first job's id.
            Assert.Equal(first, Assert.Single(manager.GetQueueStatus().Queue).Id);
            Assert.Equal(first, (await repeated).LastPrintJob.Id);
            manager.ClearLastPrintJob();
            Assert.Null(manager.GetQueueStatus().LastPrintJob);
        }
    }
}
