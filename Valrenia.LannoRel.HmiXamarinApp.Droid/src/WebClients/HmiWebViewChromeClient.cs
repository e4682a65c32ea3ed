/*
 * Forwards every page console message to PLog and to logcat under the tag Chrome. Each message is
 * prefixed with the name given at construction, so output from several web views can be told
 * apart.
 */
using Android.Util;
using Android.Webkit;
using Valrenia.POVX.Logs;
using Valrenia.LannoRel.HmiXamarinApp.Core;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.WebClients
{
    public class HmiWebViewChromeClient : WebChromeClient
    {
        private string name;
        public HmiWebViewChromeClient(string name)
        {
            this.name = name;
        }

        public override bool OnConsoleMessage(ConsoleMessage consoleMessage)
        {
            PLog.V($"[CONSOLE][{name}] {consoleMessage.Message()}");
            Log.Verbose("Chrome",$"[CONSOLE][{name}] {consoleMessage.Message()}");
            return base.OnConsoleMessage(consoleMessage);
        }
    }
}
