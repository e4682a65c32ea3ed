/*
 * Logs to logcat at verbose level and, if AppLogsManager.Logger is set, to that logger at debug
 * level with the tag in brackets.
 */
using Android.Util;
using Valrenia.POVX.Logs;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid
{
    public class AndroidLogger : ILogger
    {
        public void V(string tag, string message)
        {
            Log.Verbose(tag, message);
            AppLogsManager.Logger?.Debug($"[{tag}] {message}");
        }
    }
}
