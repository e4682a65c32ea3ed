using System.Collections.Generic;
using System.Linq;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Data;
using Valrenia.POVX.Printers.Print;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services.Printing
{
    /// <summary>
    /// A print on the queue of a POVX printer (IPov2Print: the LanroTor printers, the POVX test
    /// printer): a job of the raster pages, laid out by its print config.
    /// </summary>
    public sealed class PovxPrintRun : PrintRun
    {
        private readonly IPrintManager queue;
        private readonly PrintConfig config;
        private readonly IReadOnlyList<IRasterImageSource> pages;
        private readonly PrintJobID id = PrintJobID.NewId();
        private volatile bool printing;
        private volatile bool stoppedTaskRunning;

        public PovxPrintRun(IPrinter printer, string materialName, PrintConfig config, IReadOnlyList<IRasterImageSource> pages)
            : base(printer, materialName, config.PagesCount, config.CopiesCount)
        {
            queue = ((IPov2Print)printer).GetPrintManager();
            this.config = config;
            this.pages = pages;
        }

        public override void Cancel()
        {
            queue.CancelJob(id);
        }

        protected override void Submit()
        {
            queue.QueueStatusChanged += OnQueueStatusChanged;
            queue.InitPrintJob(id, config);
            for (var i = 0; i < pages.Count; i++)
            {
                queue.AddRasterPage(id, i, pages[i]);
            }
        }

        protected override void Detach()
        {
            queue.QueueStatusChanged -= OnQueueStatusChanged;
        }

        /// <summary>
        /// A print task stopped while it runs ends a while later, and its end holds the job again.
        /// </summary>
        protected override void Pause()
        {
            var running = printing;
            queue.CancelJob(id, inProgress: true, removeFromQueue: false);
            stoppedTaskRunning = running;
        }

        protected override void Resume()
        {
            queue.ResumeFirstPrintJob();
        }

        protected override void RepeatLast()
        {
            queue.RepeatLastPrintJob();
        }

        private void OnQueueStatusChanged(object sender, QueueStatusArgs e)
        {
            var status = e.QueueStatus;
            var job = status.Queue.FirstOrDefault(j => j?.Id == id);
            if (job == null)
            {
                // Gone from the queue: done when it is the last job, else cancelled.
                if (status.LastPrintJob?.Id == id)
                {
                    Report(Done(status.Queue.Count));
                }

                return;
            }

            printing = job.State == PrintJobState.Started;
            if ((job.State == PrintJobState.Error || job.State == PrintJobState.Canceled) && stoppedTaskRunning)
            {
                // The stopped task has ended; when the job was taken up again meanwhile, its end
                // held the job again (the queue knows the job by its id only), so it goes on.
                stoppedTaskRunning = false;
                if (State.Status != EPrintingDialogStatus.Interrupted)
                {
                    queue.ResumeFirstPrintJob();
                    return;
                }
            }

            switch (job.State)
            {
                case PrintJobState.Completed:
                    Report(Done(status.Queue.Count));
                    break;
                case PrintJobState.Error:
                case PrintJobState.Canceled:
                    Report(Stopped(ErrorFor(job.ErrorState?.ErrorId), status.Queue.Count));
                    break;
                case PrintJobState.Started when job.Completion != null:
                    Report(new PrintRunState
                    {
                        Status = EPrintingDialogStatus.Printing,
                        LabelsPrinted = job.Completion.CompletedPages,
                        LabelsTotal = job.Completion.TotalPages,
                        CopiesPrinted = job.Completion.CopiesCompleted,
                        CopiesTotal = job.Completion.TotalCopies,
                        JobsInQueue = status.Queue.Count,
                    });
                    break;
                default:
                    Report(Waiting(status.Queue.Count));
                    break;
            }
        }
    }
}
