namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// The discovery manager's periodic work, which runs only while one of the app's screens is in
    /// the foreground.
    /// </summary>
    public interface ICommonDiscoveryManager
    {
        void StartSysTimer();

        void StopSysTimer();
    }
}
