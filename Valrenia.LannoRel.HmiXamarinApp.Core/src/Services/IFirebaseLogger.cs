namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// Usage events of this installation.
    /// </summary>
    public interface IFirebaseLogger
    {
        /// <summary>
        /// An identifier that stays the same for this installation of the app.
        /// </summary>
        string ApplicationInstalationId();

        void TrackEvent(string message);
    }
}
