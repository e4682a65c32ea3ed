namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs
{
    /// <summary>
    /// The progress of a data synchronisation, which the synchronisation service reports: the
    /// download in percent, then the installation.
    /// </summary>
    public class SyncDataProgressViewModel : BaseViewModel
    {
        private int percentage;
        private string progressText;

        public SyncDataProgressViewModel()
        {
            progressText = TextSource.GetText("Connecting");
        }

        public string Title => TextSource.GetText("Title");

        public int Percentage
        {
            get => percentage;
            private set => SetProperty(ref percentage, value);
        }

        public string ProgressText
        {
            get => progressText;
            private set => SetProperty(ref progressText, value);
        }

        /// <summary>
        /// Bytes received of the package's total; an unknown total counts as nothing yet.
        /// </summary>
        public void ReportDownload(long received, long total)
        {
            Percentage = total > 0 ? (int)(received * 100 / total) : 0;
            ProgressText = TextSource.GetText("Downloading", Percentage);
        }

        public void ReportInstalling()
        {
            Percentage = 100;
            ProgressText = TextSource.GetText("Installing");
        }
    }
}
