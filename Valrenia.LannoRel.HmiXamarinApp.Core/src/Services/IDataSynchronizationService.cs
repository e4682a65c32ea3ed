using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// The app's data (the web content and the material catalog): the default data that ships with
    /// the app and the newer versions that a data server offers.
    /// </summary>
    public interface IDataSynchronizationService
    {
        /// <summary>
        /// True once data is installed in the app's folders, from the default data or an update.
        /// </summary>
        bool IsDefaultDataReady { get; }

        /// <summary>
        /// The version of the installed data; null before any data is installed.
        /// </summary>
        string InstalledDataVersion { get; }

        /// <summary>
        /// The newest data version the data server offered at the last look; null when none was
        /// found.
        /// </summary>
        string AvailableDataVersion { get; }

        /// <summary>
        /// The progress dialog of the running or the last synchronisation (the main view closes it
        /// when the synchronisation ends); null before any.
        /// </summary>
        IMvxViewModel ProgressViewModel { get; }

        /// <summary>
        /// Installs the default data that ships with the app into the app's folders.
        /// </summary>
        Task ExtractData();

        /// <summary>
        /// True when the data server offers a version newer than the installed one.
        /// </summary>
        Task<bool> IsNewVersionAvailable();

        /// <summary>
        /// Downloads and installs the server's data, publishing DataSynchModel statuses: SyncStarted,
        /// Pause while the app is in the background, then Completed or Error.
        /// </summary>
        Task SynchStart();

        /// <summary>
        /// Lets a paused synchronisation carry on.
        /// </summary>
        Task SynchResume();
    }
}
