/*
 * Sends one print to a Thermomark printer's queue and turns the queue's state changes into
 * progress reports for the printing dialog. Submit attaches the handler first and then adds every
 * page under this run's single job id. The handler picks this run's job out of each queue status
 * by that id and reports it through the base helpers Done, Waiting and Stopped. Resume and
 * RepeatLast both replay the last job the queue holds, and Detach removes the handler. Queue calls
 * run on the thread pool, and an exception there is logged and reported as a preparation failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ThermomarkOld.Core.Driver;
using ThermomarkOld.Core.PrintParams;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess;
using Valrenia.POVX.Printers.Print;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services.Printing
{
    /// <summary>
    /// A print on the queue of a Thermomark printer: its pages (PNG data URLs) are converted into
    /// one print file, which is sent to the printer; repeating or trying again sends that file
    /// again. The queue works on the calling thread, so it is called from the thread pool.
    /// </summary>
    public sealed class ThermomarkPrintRun : PrintRun
    {
        /// <summary>
        /// Taken once from the printer in the constructor; adding, cancelling and repeating all go
        /// through this queue.
        /// </summary>
        private readonly IPrintQueueManager queue;
        private readonly IReadOnlyList<string> pages;
        private readonly double widthMm;
        private readonly double heightMm;
        private readonly MaterialParams material;
        private readonly UserParams user = new UserParams(0, 0, 0, 0, false);
        /// <summary>
        /// Made once per run: every page is added under it, and OnQueueStateChanged recognises this
        /// run's job only by it.
        /// </summary>
        private readonly PrintJobID id = PrintJobID.NewId();

        public ThermomarkPrintRun(IThermomarkPrinter printer, string materialName, int copies,
            IReadOnlyList<string> pages, double widthMm, double heightMm)
            : base(printer, materialName, pages.Count, copies)
        {
            queue = printer.GetPrintQueueManager();
            this.pages = pages;
            this.widthMm = widthMm;
            this.heightMm = heightMm;
            material = new MaterialParams(new MaterialParamsCard(materialName), new MaterialParamsRoll(materialName));
        }

        public override void Cancel()
        {
            queue.ClearLastPrintJob();
        }

        protected override void Submit()
        {
            // Attached before any page is added, so state changes raised while the pages go in
            // already reach the handler.
            queue.QueueStateChanged += OnQueueStateChanged;
            Run(() =>
            {
                for (var i = 0; i < pages.Count; i++)
                {
                    // Each page carries its index and the total, e.g. three pages go in as 0, 1
                    // and 2 of 3, each with the same copy count.
                    queue.AddBitmapPage(id, i, pages.Count, Copies, pages[i], widthMm, heightMm, material, user);
                }
            });
        }

        protected override void Detach()
        {
            // Undoes the subscription made in Submit.
            queue.QueueStateChanged -= OnQueueStateChanged;
        }

        /// <summary>
        /// The print file is sent at once or not at all, so there is nothing to hold.
        /// </summary>
        protected override void Pause()
        {
        }

        protected override void Resume()
        {
            Run(queue.RepeatLastPrintJob);
        }

        protected override void RepeatLast()
        {
            Run(queue.RepeatLastPrintJob);
        }

        private void Run(Action action)
        {
            // The action runs on a pool thread, so the caller never waits on the queue and an
            // exception only surfaces through the catch below.
            Task.Run(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    LannorelLogger.Instance.Error($"Thermomark print {id}: {e.Message}");
                    // A queue count of 0 is reported because no queue status is at hand here.
                    Report(Stopped(EPrintingError.PreparationFailed, 0));
                }
            });
        }

        private void OnQueueStateChanged(object sender, QueueStatusArgs e)
        {
            var status = e.QueueStatus;
            // The job is looked for among the queued jobs first, then as the last print job; a
            // status about other jobs gives null and is ignored.
            var job = status.Queue.FirstOrDefault(j => j.Id == id) ?? (status.LastPrintJob?.Id == id ? status.LastPrintJob : null);
            switch (job?.State)
            {
                case null:
                    return;
                case PrintJobState.Done:
                    Report(Done(status.Queue.Count));
                    break;
                case PrintJobState.Sending:
                    var sending = Waiting(status.Queue.Count);
                    // Sending has no helper of its own, so it is a waiting report with its status
                    // switched to Printing.
                    sending.Status = EPrintingDialogStatus.Printing;
                    Report(sending);
                    break;
                case PrintJobState.Failed:
                    // The job's error id is mapped by ErrorFor; a job without ErrorState passes
                    // null.
                    Report(Stopped(ErrorFor(job.ErrorState?.ErrorId), status.Queue.Count));
                    break;
                case PrintJobState.Error:
                    Report(Stopped(EPrintingError.PreparationFailed, status.Queue.Count));
                    break;
                // Every other job state is reported as waiting, with the current queue length.
                default:
                    Report(Waiting(status.Queue.Count));
                    break;
            }
        }
    }
}
