// Stands in for MvvmCross.Logging of MvvmCross: where the framework's warnings go.
using System;

namespace MvvmCross.Logging
{
    public static class MvxLog
    {
        /// <summary>
        /// Receives each warning (binding targets, sources or converters not found); standard error
        /// unless a host puts its own writer here.
        /// </summary>
        public static Action<string> Writer { get; set; } = message => Console.Error.WriteLine(message);

        public static void Warning(string message)
        {
            Writer?.Invoke("MvvmCross warning: " + message);
        }
    }
}
