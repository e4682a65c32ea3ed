using System;
using Valrenia.POVX.Logs;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Utils
{
    /// <summary>
    /// The app's log: every line goes to the verbose log (PLog) and to the app's log files
    /// (AppLogsManager), debug and error lines to debug.log and exceptions to errors.log.
    /// </summary>
    public sealed class LannorelLogger
    {
        private LannorelLogger()
        {
        }

        public static LannorelLogger Instance { get; } = new LannorelLogger();

        public void Debug(string message)
        {
            PLog.V(message);
            AppLogsManager.Logger.Debug(message);
        }

        public void Error(string message)
        {
            PLog.E(message);
            AppLogsManager.Logger.Error(message);
        }

        public void Fatal(Exception exception)
        {
            PLog.E(exception.ToString());
            AppLogsManager.SaveExceptionToLog(exception);
        }
    }
}
