/*
 * Checks the application logs, whose error log lives under a folder given at start-up. A saved
 * exception must come back as a FATAL line followed by TRACE lines from its stack. The second test
 * checks that PLog writes through whatever logger is set, tagged with the caller and level, and
 * writes nothing while none is set.
 */
using System;
using System.IO;
using System.Linq;
using Valrenia.POVX.Logs;
using Xunit;

namespace Valrenia.POVX.Tests
{
    /// <summary>
    /// The shared "AppLogs" collection keeps these tests from running at the same time as
    /// StatusAndPrintTests, which also initialize the static log manager.
    /// </summary>
    [Collection("AppLogs")]
    public class LogsTests
    {
        private sealed class ListLogger : ILogger
        {
            public readonly System.Collections.Generic.List<string> Lines = new();
            public void V(string tag, string message) => Lines.Add($"{tag}:{message}");
        }

        /// <summary>
        /// A named method, so its name can be found in the saved stack trace.
        /// </summary>
        private static void Thrower() => throw new InvalidOperationException("paper jam");

        [Fact]
        public void ExceptionIsWrittenUnderTheGivenFolderAndReadBack()
        {
            var dir = Path.Combine(Path.GetTempPath(), "povx-logs-" + Guid.NewGuid().ToString("N"));
            AppLogsManager.InitApplicationLogs(dir);
            Assert.Equal(Path.Combine(dir, "logs", "errors.log"), AppLogsManager.SysLogFilePath);

            try { Thrower(); }
            catch (Exception e) { AppLogsManager.SaveExceptionToLog((object)e); }
            // A non-exception is passed too; the last error read below is still the exception.
            AppLogsManager.SaveExceptionToLog("not an exception");

            var info = AppLogsManager.GetLastErrorInfo();
            Assert.Contains("FATAL", info[0]);
            Assert.Contains("System.InvalidOperationException **paper jam**", info[0]);
            Assert.True(info.Length > 1);
            Assert.All(info.Skip(1), l => Assert.Contains("TRACE", l));
            Assert.Contains(info, l => l.Contains(nameof(Thrower)));

            Assert.Contains("Logger initialize", AppLogsManager.GetLogFileData("PJ"));
            // An unknown log name gives an empty string rather than an error.
            Assert.Equal(string.Empty, AppLogsManager.GetLogFileData("other"));
        }

        [Fact]
        public void PLogWritesThroughTheSetLoggerWithCallerAndLevel()
        {
            var logger = new ListLogger();
            PLog.SetLogger(logger);
            // The caller is logged here; its class and method name appear in the first line.
            PLog.VTM();
            PLog.E("boom");
            PLog.SetLogger(null);
            // With the logger cleared, this line is not logged, so only two lines are recorded.
            PLog.W("dropped");

            Assert.Equal(2, logger.Lines.Count);
            Assert.Contains($"{nameof(LogsTests)}.{nameof(PLogWritesThroughTheSetLoggerWithCallerAndLevel)}", logger.Lines[0]);
            Assert.StartsWith("POVX:E/boom", logger.Lines[1]);
        }
    }
}
