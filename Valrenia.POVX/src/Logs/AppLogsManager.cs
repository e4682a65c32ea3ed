/*
 * Configures NLog with two size-capped, auto-flushed files under a storage path and reads them
 * back for diagnostics. One logger, POVX, writes everything, and level rules pick the file: Trace
 * and Fatal go to errors.log, while Warn, Error and Debug go to debug.log. InitApplicationLogs
 * must run first, since it sets the path that all file paths derive from and installs the
 * configuration. Exceptions become one Fatal line followed by Trace stack lines, which is the
 * pattern GetLastErrorInfo scans for, while GetLastPrinterJobInfo looks for the header line a
 * PrintJob model writes to debug.log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xamarin.Essentials;
using System.Diagnostics;
using Valrenia.POVX.Models;

namespace Valrenia.POVX.Logs
{
    public class AppLogsManager
    {
        /// <summary>
        /// ArchiveAboveSize counts bytes, so a file is archived once it passes 5,000,000 bytes, and
        /// at most 10 archives are kept.
        /// </summary>
        private const long LOG_FILE_MAX_SIZE = 5000000; // 5 Mb
        private const int MAX_ARCHIVE_FILES = 10;

        /// <summary>
        /// Names the logger, the errors.log target and the key that GetLogFileData maps to
        /// errors.log; "PJ" only names the debug target and its key.
        /// </summary>
        private const string SYSTEM_LOGGER_NAME = "POVX";
        private const string DEBUG_LOGGER_NAME = "PJ";

        private const string LOG_DIRECTORY_NAME = "logs";

        private const string SYS_LOG_FILE_NAME = "errors.log";
        private const string DEBUG_LOG_FILE_NAME = "debug.log";

        public static Logger Logger => LogManager.GetLogger(SYSTEM_LOGGER_NAME);

        /// <summary>
        /// This is the default until InitApplicationLogs replaces it; the path properties reread it
        /// on each access.
        /// </summary>
        private static string _storagePath = "./";
        /// <summary>
        /// Get log file conent
        /// </summary>
        /// <param name="logType">logger name</param>
        /// <returns></returns>
        public static string GetLogFileData(string logType)
        {
            string strFileData = String.Empty;
            // An unrecognised logType leaves this empty, so File.Exists returns false and the
            // result is an empty string.
            string logPath = string.Empty;
            if (logType == SYSTEM_LOGGER_NAME)
            {
                logPath = SysLogFilePath;
            }
            else if (logType == DEBUG_LOGGER_NAME)
            {
                logPath = DebugLogFilePath;
            }

            if (File.Exists(logPath))
            {
                strFileData = File.ReadAllText(logPath);
            }
            return strFileData;
        }

        public static string LogsDirectoryPath => Path.Combine(_storagePath, LOG_DIRECTORY_NAME);
        public static string SysLogFilePath => Path.Combine(_storagePath, LOG_DIRECTORY_NAME, SYS_LOG_FILE_NAME);
        public static string DebugLogFilePath => Path.Combine(_storagePath, LOG_DIRECTORY_NAME, DEBUG_LOG_FILE_NAME);
        
        /// <summary>
        /// Init logs at start app
        /// </summary>
        public static void InitApplicationLogs(string storagePath)
        {
            _storagePath = storagePath;
            LoggingConfiguration config = new LoggingConfiguration();

            FileTarget systemLogFile = new FileTarget(SYSTEM_LOGGER_NAME)
            {
                FileName = SysLogFilePath,
                ArchiveAboveSize = LOG_FILE_MAX_SIZE,
                AutoFlush = true,
                MaxArchiveFiles = MAX_ARCHIVE_FILES,
            };

            FileTarget debugLogFile = new FileTarget(DEBUG_LOGGER_NAME)
            {
                FileName = DebugLogFilePath,
                ArchiveAboveSize = LOG_FILE_MAX_SIZE,
                MaxArchiveFiles = MAX_ARCHIVE_FILES,
                AutoFlush = true,
            };

            // System
            config.AddRule(LogLevel.Trace, LogLevel.Trace, systemLogFile, "*");
            // Each rule matches exactly one level for any logger name; these two send Trace and
            // Fatal to errors.log.
            config.AddRule(LogLevel.Fatal, LogLevel.Fatal, systemLogFile, "*");

            // Debug
            config.AddRule(LogLevel.Warn, LogLevel.Warn, debugLogFile, "*");
            config.AddRule(LogLevel.Error, LogLevel.Error, debugLogFile, "*");
            config.AddRule(LogLevel.Debug, LogLevel.Debug, debugLogFile, "*");

            LogManager.Configuration = config;
            Logger.Debug($"Logger initialize: PackageVersion {VersionTracking.CurrentVersion}.{VersionTracking.CurrentBuild} Device: {DeviceInfo.Name}[{DeviceInfo.Platform}]");
        }

        public static void SaveExceptionToLog(object exception)
        {
            // Non-Exception values, including null, are ignored.
            if (exception is Exception risedException)
            {
                SaveExceptionToLog(risedException);
            }
        }

        public static void SaveExceptionToLog(Exception risedException)
        {
            // The Fatal line holds the managed thread id, the exception type and the message
            // between double asterisks.
            Logger.Fatal(risedException, $"|{Thread.CurrentThread.ManagedThreadId}| {risedException.GetType().FullName} **{risedException.Message}**");
            AddStackTrace(risedException);
        }
        public static string[] GetLastErrorInfo()
        {
            /* Захватывает последние лог фрагменты и начиная с Trace и до Fatal,
             * ограничивая общее количество строк в логе
             */
            List<string> lastLogInfo = new List<string>();

            string logData = GetLogFileData(SYSTEM_LOGGER_NAME);
            // Backs up from the last FATAL match to take in the text before it on that line; for
            // example, FATAL at index 30 gives a start of 5, and FATAL at index 10 clamps the
            // start to 0.
            int lastCharsAmount = 25; //  Кол-во последних символов, определяющее окончание строки
            if (!string.IsNullOrEmpty(logData))
            {
                int fatalIndex = logData.LastIndexOf("FATAL");
                if (fatalIndex > -1)
                {
                    int rowStart = fatalIndex - lastCharsAmount;
                    if (rowStart < 0) rowStart = 0;
                    // Takes the rest of the file except its final character, such as a trailing
                    // newline.
                    string exceptionChunk = logData.Substring(rowStart, logData.Length - rowStart - 1);

                    string[] exceptionChunkLines = exceptionChunk.Split('\n');
                    foreach (string exceptionChunkLine in exceptionChunkLines)
                    {
                        // Keeps consecutive lines containing FATAL or TRACE and stops at the first
                        // line with neither, so only the last Fatal entry and its stack lines are
                        // returned.
                        if (Regex.Matches(exceptionChunkLine, "FATAL|TRACE").Count > 0)
                        {
                            lastLogInfo.Add(exceptionChunkLine);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            return lastLogInfo.ToArray();
        }

        public static string[] GetLastPrinterJobInfo()
        {
            List<string> LogInfo = new List<string>();

            string logData = GetLogFileData(DEBUG_LOGGER_NAME);
            int lastCharsAmount = 43; //  Should be determined by the length of the end of the file (before empty line)
            if (!string.IsNullOrEmpty(logData))
            {
                // A PrintJob header renders as "<Id> PrinterJob:: Id"; the chunk starts 43
                // characters before that match, clamped at 0.
                int pIndex = logData.LastIndexOf("PrinterJob:: ");
                if (pIndex > -1)
                {
                    int rowStart = pIndex - lastCharsAmount;
                    if (rowStart < 0) rowStart = 0;
                    string printerJobChunk = logData.Substring(rowStart, logData.Length - rowStart - 1);

                    // Unlike GetLastErrorInfo, every line to the end of the file is returned
                    // unfiltered, including later Warn or Error entries.
                    string[] printerJobChunkLines = printerJobChunk.Split('\n');
                    foreach (string printerJobChunkLine in printerJobChunkLines)
                    {
                        LogInfo.Add(printerJobChunkLine);
                    }
                }
            }
            return LogInfo.ToArray();
        }

        private static void AddStackTrace(Exception exception)
        {
            string[] exceptionMessageLines = new string[0];
            // A null or empty StackTrace, as on an exception that was never thrown, writes no
            // Trace lines.
            if (!string.IsNullOrEmpty(exception.StackTrace))
            {
                exceptionMessageLines = exception.StackTrace.Split('\n');
                foreach (string exceptionMessageLine in exceptionMessageLines)
                {
                    Logger.Trace(exceptionMessageLine);
                }
            }
        }

        public static void SaveLogModelToLog(AppLogsAbstractModel logModel)
        {
            // Each line becomes its own Debug entry in debug.log, keeping the model's order.
            IList<string> lines = logModel.GetLogFileLines();
            foreach (string line in lines)
            {
                Logger.Debug(line);
            }
        }
    }
}
