using MvvmCross.ViewModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.FirmwareUpdateSteps
{
    /// <summary>
    /// Printer firmware update step: installing the new firmware, with its progress.
    /// </summary>
    public class InstallingFirmwareProgressModel : MvxNotifyPropertyChanged
    {
        private string message;
        private int progress;

        public InstallingFirmwareProgressModel(string message)
        {
            this.message = message;
        }

        public string Message
        {
            get => message;
            set => SetProperty(ref message, value);
        }

        /// <summary>
        /// Percent of the firmware written.
        /// </summary>
        public int Progress
        {
            get => progress;
            set => SetProperty(ref progress, value);
        }
    }
}
