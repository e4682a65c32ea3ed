// Stands in for Android.Util.Log of Mono.Android: logcat lines go to the trace listeners.
using System.Diagnostics;

namespace Android.Util
{
    public enum LogPriority
    {
        Verbose = 2,
        Info = 4,
        Warn = 5,
        Error = 6
    }

    public static partial class Log
    {
        public static int Verbose(string tag, string msg)
        {
            return WriteLine(LogPriority.Verbose, tag, msg);
        }

        public static int Info(string tag, string msg)
        {
            return WriteLine(LogPriority.Info, tag, msg);
        }

        public static int Warn(string tag, string msg)
        {
            return WriteLine(LogPriority.Warn, tag, msg);
        }

        public static int Error(string tag, string msg)
        {
            return WriteLine(LogPriority.Error, tag, msg);
        }

        public static int WriteLine(LogPriority priority, string tag, string msg)
        {
            Trace.WriteLine($"{priority.ToString()[0]}/{tag}: {msg}");
            // Gives the message's length (0 for null), unlike Android, which returns the bytes
            // written to logcat.
            return msg?.Length ?? 0;
        }
    }
}
