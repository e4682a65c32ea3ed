using System.Threading.Tasks;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// Newer versions of the app in its store.
    /// </summary>
    public interface IAppUpdateService
    {
        /// <summary>
        /// Looks the app up in its store; the other members answer from that lookup.
        /// </summary>
        Task Initialize();

        string GetAvailableVersion();

        bool AvailableNewAppVersion { get; }
    }
}
