namespace Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.Contracts
{
    /// <summary>
    /// A screen that shows a web page. Its methods marked with JSBridgeMethod receive the page's
    /// messages to their routes while it is the current screen.
    /// </summary>
    public interface IJSBridgeView
    {
        object WebView { get; }

        string WebViewName { get; }
    }
}
