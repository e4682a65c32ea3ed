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
        /// The progress dialog of a running synchronisation; null when none runs.
        /// </summary>
        IMvxViewModel ProgressViewModel { get; }

        /// <summary>
        /// Installs the default data that ships with the app into the app's folders.
        /// </summary>
        Task ExtractData();

        Task<bool> IsNewVersionAvailable();

        Task SynchStart();

        Task SynchResume();
    }
}
