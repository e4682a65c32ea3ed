using System.Threading.Tasks;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// The running application as the platform sees it: start, background and foreground, stop.
    /// </summary>
    public interface IApplication
    {
        /// <summary>
        /// True while the app is in the background (between Suspend and Resume).
        /// </summary>
        bool IsInBackground { get; }

        /// <summary>
        /// The platform's SDK (API level) number.
        /// </summary>
        int SdkCode { get; }

        Task Start();

        Task Stop();

        Task Suspend();

        Task Resume();

        Task InitDb();

        Task InitJSBrindgeEngine();
    }
}
