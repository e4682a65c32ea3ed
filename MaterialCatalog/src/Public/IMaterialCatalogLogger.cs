/*
 * Logging sink for catalog code, where DebugIf pairs a debug message with a condition.
 */
using System.Diagnostics;
using MaterialCatalog.Database;

namespace MaterialCatalog.Public
{
    public interface IMaterialCatalogLogger
    {
        void Debug(string message);
        void Error(string message);
        void DebugIf(bool condition, string message);
    }
}
