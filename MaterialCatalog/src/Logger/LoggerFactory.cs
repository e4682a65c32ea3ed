/*
 * Hands out one logger, created once with the class and shared by every caller, which writes Debug
 * and Error messages to the debug output under separate categories; DebugIf writes only when its
 * condition holds.
 */
using MaterialCatalog.Public;

namespace MaterialCatalog.Logger
{
    public static class LoggerFactory
    {
        /// <summary>
        /// The one instance that GetLogger returns on every call.
        /// </summary>
        private static readonly IMaterialCatalogLogger logger = new DebugLogger();

        public static IMaterialCatalogLogger GetLogger()
        {
            return logger;
        }

        /// <summary>
        /// Writes to the debug output.
        /// </summary>
        private class DebugLogger : IMaterialCatalogLogger
        {
            public void Debug(string message)
            {
                System.Diagnostics.Debug.WriteLine(message, "MaterialCatalog");
            }

            public void Error(string message)
            {
                System.Diagnostics.Debug.WriteLine(message, "MaterialCatalog ERROR");
            }

            public void DebugIf(bool condition, string message)
            {
                if (condition)
                {
                    Debug(message);
                }
            }
        }
    }
}
