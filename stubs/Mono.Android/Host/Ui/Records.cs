// Stands in for what the phone's user would have seen pass by: toasts shown and snackbars, recorded for the host's screen print.
using System.Collections.Generic;
using System.Linq;

namespace AndroidHost.Ui
{
    public static class Records
    {
        private static readonly object sync = new object();
        private static readonly List<string> toasts = new List<string>();
        private static int toastsPrinted;

        internal static void AddToast(string text)
        {
            lock (sync)
            {
                toasts.Add(text);
            }
        }

        /// <summary>
        /// The toasts shown since the previous call (the screen print shows each once).
        /// </summary>
        internal static IReadOnlyList<string> TakeNewToasts()
        {
            lock (sync)
            {
                var fresh = toasts.Skip(toastsPrinted).ToList();
                toastsPrinted = toasts.Count;
                return fresh;
            }
        }
    }
}
