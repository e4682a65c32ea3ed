using MvvmCross.Commands;
using MvvmCross.Navigation;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess.PrintingErrors.Common;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess
{
    /// <summary>
    /// The progress of a print: its status, the counters of labels and copies, the material and
    /// the jobs waiting in the queue. Without a print, trying again and repeating cannot run.
    /// </summary>
    public class PrintingProcessDialogViewModel : BaseViewModel
    {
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
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
            CancelPrintingCommand = new MvxAsyncCommand(() => navigationService.Close(this));
            DismissWarningCommand = new MvxAsyncCommand(() => navigationService.Close(this));
            TryAgainCommand = new MvxCommand(() => { }, () => false);
            RepeatLastPrintCommand = new MvxCommand(() => { }, () => false);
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
    }
}
