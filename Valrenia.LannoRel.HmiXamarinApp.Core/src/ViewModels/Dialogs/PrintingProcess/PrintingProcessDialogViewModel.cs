using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services.Printing;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess.PrintingErrors.Common;
using Valrenia.POVX.Logs;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess
{
    /// <summary>
    /// The progress of a print on its printer's queue: its status, the counters of labels and
    /// copies, the material and the jobs waiting in the queue. The print starts when the dialog
    /// opens; the commands act on the queue: cancel takes the print off it, trying again takes an
    /// interrupted print up again, repeat prints the completed one again, and closing leaves a
    /// running print to the queue but drops an interrupted one, which would hold the queue.
    /// </summary>
    public class PrintingProcessDialogViewModel : BaseViewModel, IMvxViewModel<PrintRun>
    {
        private readonly IMvxNavigationService navigationService;
        private PrintRun run;
        private Valrenia.POVX.Logs.Models.PrintJob log;
        private EPrintingDialogStatus status = EPrintingDialogStatus.Preparing;
        private PrintingError error;
        private string materialName;
        private int jobsInQueue;
        private int labelsPrinted;
        private int labelsInPrinting;
        private int copiesPrinted;
        private int copiesInPrinting;

        public PrintingProcessDialogViewModel(IMvxNavigationService navigationService)
        {
            this.navigationService = navigationService;
            CloseCommand = new MvxAsyncCommand(() => Close(Status == EPrintingDialogStatus.Interrupted));
            CancelPrintingCommand = new MvxAsyncCommand(() => Close(true));
            DismissWarningCommand = new MvxAsyncCommand(() => Close(true));
            TryAgainCommand = new MvxCommand(() => run.TryAgain(), () => Status == EPrintingDialogStatus.Interrupted);
            RepeatLastPrintCommand = new MvxCommand(() => run.Repeat(), () => Status == EPrintingDialogStatus.Completed);
        }

        public EPrintingDialogStatus Status
        {
            get => status;
            set => SetProperty(ref status, value);
        }

        /// <summary>
        /// The error that interrupted the print; set whenever Status is Interrupted.
        /// </summary>
        public PrintingError Error
        {
            get => error;
            set => SetProperty(ref error, value);
        }

        public string MaterialName
        {
            get => materialName;
            set => SetProperty(ref materialName, value);
        }

        public int JobsInQueue
        {
            get => jobsInQueue;
            set => SetProperty(ref jobsInQueue, value);
        }

        public int LabelsPrinted
        {
            get => labelsPrinted;
            set => SetProperty(ref labelsPrinted, value);
        }

        public int LabelsInPrinting
        {
            get => labelsInPrinting;
            set => SetProperty(ref labelsInPrinting, value);
        }

        public int CopiesPrinted
        {
            get => copiesPrinted;
            set => SetProperty(ref copiesPrinted, value);
        }

        public int CopiesInPrinting
        {
            get => copiesInPrinting;
            set => SetProperty(ref copiesInPrinting, value);
        }

        public IMvxCommand CloseCommand { get; }

        public IMvxCommand CancelPrintingCommand { get; }

        public IMvxCommand DismissWarningCommand { get; }

        public IMvxCommand TryAgainCommand { get; }

        public IMvxCommand RepeatLastPrintCommand { get; }

        public void Prepare(PrintRun parameter)
        {
            run = parameter;
            MaterialName = run.MaterialName;
            Apply(run.State);
        }

        public override Task Initialize()
        {
            run.StateChanged += OnStateChanged;
            StartLog();
            run.Start();
            return Task.CompletedTask;
        }

        public override void ViewDestroyed(bool viewFinishing = true)
        {
            if (viewFinishing)
            {
                run.StateChanged -= OnStateChanged;
                run.Stop();
            }

            base.ViewDestroyed(viewFinishing);
        }

        private void OnStateChanged(object sender, PrintRunState state)
        {
            MainThread.BeginInvokeOnMainThread(() => Apply(state));
        }

        /// <summary>
        /// The error goes in before the status, whose change makes the dialog read it.
        /// </summary>
        private void Apply(PrintRunState state)
        {
            var ended = state.Status != Status
                && (state.Status == EPrintingDialogStatus.Completed || state.Status == EPrintingDialogStatus.Interrupted);
            Error = state.Status == EPrintingDialogStatus.Interrupted ? new PrintingError(state.Error) : null;
            LabelsPrinted = state.LabelsPrinted;
            LabelsInPrinting = state.LabelsTotal;
            CopiesPrinted = state.CopiesPrinted;
            CopiesInPrinting = state.CopiesTotal;
            JobsInQueue = state.JobsInQueue;
            if (state.Status == EPrintingDialogStatus.Preparing && Status != EPrintingDialogStatus.Preparing)
            {
                StartLog();
            }

            Status = state.Status;
            TryAgainCommand.RaiseCanExecuteChanged();
            RepeatLastPrintCommand.RaiseCanExecuteChanged();
            if (ended)
            {
                EndLog();
            }
        }

        /// <summary>
        /// Each print, tried again or repeated, goes to the print-job log when it ends.
        /// </summary>
        private void StartLog()
        {
            log = new Valrenia.POVX.Logs.Models.PrintJob(run.Printer);
            log.SetMaterialName(run.MaterialName);
            log.BeginPrinting();
        }

        private void EndLog()
        {
            if (log == null)
            {
                return;
            }

            if (Error != null)
            {
                log.SetException(new System.InvalidOperationException(Error.ErrorValue.ToString()));
            }

            AppLogsManager.SaveLogModelToLog(log);
            log = null;
        }

        private async Task Close(bool cancelPrint)
        {
            if (cancelPrint)
            {
                run.Cancel();
            }

            await navigationService.Close(this);
            Status = EPrintingDialogStatus.Closed;
        }
    }
}
