using System;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Connection;
using Valrenia.POVX.Printers.Print;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services.Printing
{
    /// <summary>
    /// Where a print stands, as the printing dialog shows it.
    /// </summary>
    public class PrintRunState
    {
        public EPrintingDialogStatus Status { get; set; }

        /// <summary>
        /// Why the print stopped; set when Status is Interrupted.
        /// </summary>
        public EPrintingError Error { get; set; }

        public int LabelsPrinted { get; set; }

        public int LabelsTotal { get; set; }

        public int CopiesPrinted { get; set; }

        public int CopiesTotal { get; set; }

        public int JobsInQueue { get; set; }
    }

    /// <summary>
    /// One print on its printer's queue: it submits the job, reports the job's state after each
    /// change of the queue or of the printer's link, and carries out the printing dialog's
    /// commands on the queue. A link lost with an error while the print waits or runs stops the
    /// job; once interrupted, the state stays so until the print is tried again or repeated.
    /// </summary>
    public abstract class PrintRun
    {
        private readonly object sync = new object();
        private PrintRunState state;

        protected PrintRun(IPrinter printer, string materialName, int labels, int copies)
        {
            Printer = printer;
            MaterialName = materialName;
            Labels = labels;
            Copies = copies;
            state = Waiting(0);
        }

        public IPrinter Printer { get; }

        public string MaterialName { get; }

        /// <summary>
        /// Labels of one copy.
        /// </summary>
        public int Labels { get; }

        public int Copies { get; }

        /// <summary>
        /// Raised on any thread with the new state.
        /// </summary>
        public event EventHandler<PrintRunState> StateChanged;

        public PrintRunState State
        {
            get
            {
                lock (sync)
                {
                    return state;
                }
            }
        }

        public void Start()
        {
            Printer.ConnectionStatusChanged += OnConnectionStatusChanged;
            Submit();
        }

        /// <summary>
        /// Stops following the print; the queue goes on with it.
        /// </summary>
        public void Stop()
        {
            Printer.ConnectionStatusChanged -= OnConnectionStatusChanged;
            Detach();
        }

        public void TryAgain()
        {
            Restart();
            Resume();
        }

        public void Repeat()
        {
            Restart();
            RepeatLast();
        }

        /// <summary>
        /// Takes the print off the queue.
        /// </summary>
        public abstract void Cancel();

        protected abstract void Submit();

        protected abstract void Detach();

        /// <summary>
        /// Holds the job on the queue, where trying again takes it up from where it stopped.
        /// </summary>
        protected abstract void Pause();

        protected abstract void Resume();

        protected abstract void RepeatLast();

        protected PrintRunState Waiting(int jobsInQueue)
        {
            return new PrintRunState
            {
                Status = EPrintingDialogStatus.Preparing,
                LabelsTotal = Labels * Copies,
                CopiesTotal = Copies,
                JobsInQueue = jobsInQueue,
            };
        }

        protected PrintRunState Done(int jobsInQueue)
        {
            return new PrintRunState
            {
                Status = EPrintingDialogStatus.Completed,
                LabelsPrinted = Labels * Copies,
                LabelsTotal = Labels * Copies,
                CopiesPrinted = Copies,
                CopiesTotal = Copies,
                JobsInQueue = jobsInQueue,
            };
        }

        protected PrintRunState Stopped(EPrintingError error, int jobsInQueue)
        {
            var stopped = Waiting(jobsInQueue);
            stopped.Status = EPrintingDialogStatus.Interrupted;
            stopped.Error = error;
            return stopped;
        }

        /// <summary>
        /// A new state, unless the print was interrupted: that state stays until Restart.
        /// </summary>
        protected void Report(PrintRunState next)
        {
            lock (sync)
            {
                if (state.Status == EPrintingDialogStatus.Interrupted)
                {
                    return;
                }

                state = next;
            }

            StateChanged?.Invoke(this, next);
        }

        private void Restart()
        {
            PrintRunState waiting;
            lock (sync)
            {
                state = waiting = Waiting(state.JobsInQueue);
            }

            StateChanged?.Invoke(this, waiting);
        }

        private void OnConnectionStatusChanged(object sender, ConnectedEventArgs e)
        {
            var current = State;
            if (e == null || e.IsConnected || e.Error == null
                || (current.Status != EPrintingDialogStatus.Preparing && current.Status != EPrintingDialogStatus.Printing))
            {
                return;
            }

            // Reported before the job is held, so the queue's report of the held job does not
            // replace the reason.
            Report(Stopped(current.Status == EPrintingDialogStatus.Printing
                ? EPrintingError.PrintingInterrupted
                : EPrintingError.PrinterNotFound, current.JobsInQueue));
            Pause();
        }

        /// <summary>
        /// The dialog's error for a queue's error id (PrintingErrorMessages): a lost link can be
        /// tried again, as can a print stopped at the printer (cancelled there, material out, cut
        /// failed); material that does not fit the printer cannot; anything else is a system error.
        /// </summary>
        public static EPrintingError ErrorFor(string errorId)
        {
            switch (errorId)
            {
                case PrintingErrorMessages.BadConnection:
                    return EPrintingError.NoValidConnectionFound;
                case PrintingErrorMessages.PrintCanceled:
                case PrintingErrorMessages.NoMaterial:
                case PrintingErrorMessages.InsufficientMaterial:
                case PrintingErrorMessages.Cut:
                    return EPrintingError.PrintingInterrupted;
                case PrintingErrorMessages.InvalidMaterial:
                case PrintingErrorMessages.IncompatibleMaterial:
                    return EPrintingError.InvalidMatfile;
                default:
                    return EPrintingError.SystemError;
            }
        }
    }
}
