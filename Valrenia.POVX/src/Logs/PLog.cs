/*
 * Static facade that forwards messages tagged POVX to whichever ILogger SetLogger installed; until
 * one is set, every call does nothing. The variants prefix the text with the thread id, a level
 * letter or the calling method's Type.Method name.
 */
using System.Threading;
using System.Diagnostics;
using System.Reflection;

namespace Valrenia.POVX.Logs
{
    public static class PLog
    {
        private static ILogger Logger;

        private const string Tag = "POVX";

        public static void SetLogger(ILogger logger)
        {
            Logger = logger;
        }

        public static void V(string message)
        {
            Logger?.V(Tag, message);
        }

        public static void VT(string message)
        {
            Logger?.V(Tag, $"t({GetCurrentThreadId()}): {message}");
        }

        public static void VM(string message)
        {
            Logger?.V(Tag, $"{GetCallingMethodFullName()}: {message}");
        }

        public static void VMC(string message = "")
        {
            Logger?.V(Tag, $"t({GetCurrentThreadId()})/{GetCallingMethodFullName(3)}->{GetCallingMethodFullName()}: {message}");
        }

        public static void VTM(string message = "")
        {
            Logger?.V(Tag, $"t({GetCurrentThreadId()})/{GetCallingMethodFullName()}: {message}");
        }

        public static void E(string message)
        {
            Logger?.V(Tag, $"E/{message}");
        }

        public static void W(string message)
        {
            Logger?.V(Tag, $"W/{message}");
        }

        public static void I(string message)
        {
            Logger?.V(Tag, $"I/{message}");
        }

        private static int GetCurrentThreadId()
        {
            return Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Frame 0 is this method and frame 1 is the PLog method, so depth 2 is its caller and
        /// VMC's depth 3 is that caller's caller; for example, VMC("x") from Foo.Bar called by A.B
        /// logs "t(5)/A.B-&gt;Foo.Bar: x".
        /// </summary>
        private static string GetCallingMethodFullName(int depth = 2)
        {
            MethodBase method = new StackTrace().GetFrame(depth).GetMethod();
            return $"{method.ReflectedType.Name}.{method.Name}";
        }
    }
}
