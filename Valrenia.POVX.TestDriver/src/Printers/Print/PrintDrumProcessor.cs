/*
 * Simulates printing a job element by element. The factory hands each job to a new PrintProcessor,
 * whose Process waits a fixed delay per element and reports progress to the job's completion
 * handler. It throws a print error when an element's composer metadata asks for one. Progress
 * resumes from the completion passed in, and cancelling the job's token source aborts the pending
 * delay and with it the run.
 */
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Print;
using Valrenia.POVX.Printers.Print.Errors;
using System;
using System.Threading;
using System.Threading.Tasks;
using Valrenia.POVX.Logs;


namespace Valrenia.POVX.TestDriver.Printers.Print
{

    /// <summary>
    /// TestDriver
    /// 
    /// Process a print job asynchronously, with a simulated delay for each printed element
    /// </summary>
    internal class PrintProcessor : IPrintProcessor
    {
        private readonly PrintJob job;
        private readonly EventHandler<JobCompletionArgs> handler;
        private readonly int printDelay;
        private readonly CancellationToken cancelToken;


        /// <summary>
        /// The job must be a PrintJob or the cast throws; the token is read from the job's source
        /// once here, so cancelling that source later still stops the delays in Process.
        /// </summary>
        public PrintProcessor(IPrintJob job, EventHandler<JobCompletionArgs> handler, int delay)
        {
            this.job = (PrintJob)job;
            this.handler = handler;
            this.printDelay = delay;
            cancelToken = job.CancelTokenSource.Token;
        }

        public async Task Process(PrintCompletion completion)
        {
            PLog.VTM(($"{completion}"));
            // A completion that is already finished returns without invoking the handler.
            if (completion.IsCompleted)
            {
                return;
            }
            // Starts at the already completed count: for CompletedElements 2 and TotalElements 5,
            // elements 2, 3 and 4 are printed and progress 3, 4 and 5 is reported.
            for (var i = completion.CompletedElements; i < completion.TotalElements; i++)
            {
                // Simulate print delay, can be cancelled
                PLog.VTM("delay_1");
                // Task.Delay throws when the token is cancelled, which ends the loop before that
                // element is reported.
                await Task.Delay(printDelay, cancelToken);
                PLog.VTM("delay_2");

                // Invoke completion with proper PrintInfo
                var progress = new PrintCompletion(i, completion.PagesPerCopy, completion.TotalCopies);
                // Skipping adds one to i here and the for loop adds one more, so the divider is
                // reported together with the element before it: with i at 3 and a divider next,
                // progress 5 is reported and the loop resumes at 5.
                if (progress.IsDividerNext && !progress.AllPagesCompleted)
                {
                    // next element is a divider (and there will be more prints), skip it
                    i = i + 1;
                    progress = new PrintCompletion(i, completion.PagesPerCopy, completion.TotalCopies);
                }
                // Check test metadata
                var metadata = job.Composer.GetMetadata(i);
                if (metadata != null)
                {

                    PLog.VTM($"PrintJob{job.Id} element {i} has metadata: {metadata}");
                    // Only metadata starting with "throw_" can raise an error; the first keyword
                    // matched in this order picks the exception, and a "throw_" value matching
                    // none lets the element print normally.
                    if (metadata.StartsWith("throw_"))
                    {
                        PLog.VTM("throwing...");
                        if (metadata.Contains("UnknownError"))
                        {
                            throw new PrintJobException(job.Id, "UnknownError", "Unknown test error");
                        }
                        else if (metadata.Contains("InvalidMaterial"))
                        {
                            throw new PrintJobException(job.Id, "InvalidMaterial", "Material is invalid, printer not ready.");
                        }
                        else if (metadata.Contains("NoMaterial"))
                        {
                            throw new PrintJobException(job.Id, "NoMaterial", "No material, printer not ready.");
                        }
                        else if (metadata.Contains("InsufficientMaterial"))
                        {
                            throw new PrintJobException(job.Id, "InsufficientMaterial", "TODO");
                        }
                        else if (metadata.Contains("IncompatibleMaterial"))
                        {
                            throw new PrintJobException(job.Id, "IncompatibleMaterial", "TODO");
                        }
                        else if (metadata.Contains("CutError"))
                        {
                            throw new PrintJobException(job.Id, "CutError", "Scissors Error, printer not ready.");
                        }
                        else if (metadata.Contains("BadConnection"))
                        {
                            throw new PrintJobException(job.Id, "BadConnection", "Command sequence request timeout");
                        }
                        else if (metadata.Contains("PrintCanceled"))
                        {
                            throw new PrintJobCanceledException(job.Id, "Cancel Printer button has been pressed.");
                        }
                    }
                }
                // Reports i + 1 elements done, counting any skipped divider; the handler runs
                // synchronously before the next delay starts.
                progress = new PrintCompletion(i + 1, completion.PagesPerCopy, completion.TotalCopies);
                PLog.VTM($"invoking {progress}...");
                handler(this, new JobCompletionArgs(job, progress));
            }
        }
    }

    /// <summary>
    /// Creates test processors for print job
    /// </summary>
    public class PrintProcessorFactory : IPrintProcessorFactory
    {
        private readonly int printDelay;


        /// <summary>
        /// The delay is in milliseconds and goes unchanged to every processor this factory creates.
        /// </summary>
        public PrintProcessorFactory(int printDelay = 500)
        {
            this.printDelay = printDelay;
        }

        public IPrintProcessor Create(IPrintJob job, EventHandler<JobCompletionArgs> handler)
        {
            return new PrintProcessor(job, handler, printDelay);
        }
    }
}
