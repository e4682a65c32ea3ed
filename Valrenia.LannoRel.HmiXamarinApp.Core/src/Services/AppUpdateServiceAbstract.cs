using System.Threading.Tasks;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// Base of the platform's store lookup: the platform reads the store's version and the
    /// installed one.
    /// </summary>
    public abstract class AppUpdateServiceAbstract : IAppUpdateService
    {
        public abstract Task Initialize();

        public abstract string GetAvailableVersion();

        public abstract bool AvailableNewAppVersion { get; }

        /// <summary>
        /// The installed version, in the same form as GetAvailableVersion.
        /// </summary>
        protected abstract string GetCurrentVersion();
    }
}
