namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// Runs scripts in the web view of the current screen.
    /// </summary>
    public interface IJSExecute
    {
        void RunJs(string js);

        /// <summary>
        /// Sets the platform web view that later scripts run in.
        /// </summary>
        void SetWebView(object webView);
    }
}
