/*
 * Creates CatalogDatabase instances for one SQLite file path, each on a fresh connection that the
 * returned object opens and the caller must dispose. It logs how long each open took.
 */
using MaterialCatalog.Public;
using MaterialCatalog.Logger;
using Microsoft.Data.Sqlite;
using System;
using System.Diagnostics;
using System.Threading;

namespace MaterialCatalog.Database
{
    public class CatalogDatabaseFactory
    {
        public readonly string databasePath;
        private readonly Stopwatch swatch;
        static readonly IMaterialCatalogLogger Logger = LoggerFactory.GetLogger();

        public CatalogDatabaseFactory(string databasePath)
        {
            this.databasePath = databasePath;
            this.swatch = new Stopwatch();
        }

        private SqliteConnection CreateConnection()
        {
            return new SqliteConnection("Data Source =" + databasePath);
        }

        public CatalogDatabase GetConnectedDatabase(string callerId = null)
        {
            // Timing covers creating the connection and opening it in the CatalogDatabase
            // constructor. The finally block logs the elapsed time even when opening throws.
            swatch.Restart();
            try
            {
                return new CatalogDatabase(CreateConnection(), callerId);
            }
            finally
            {
                swatch.Stop();
                Logger.Debug($"{callerId ?? String.Empty} open connection Elapsed: {swatch.Elapsed}");
            }
        }

        private static int GetCurrentThreadId()
        {
            return Thread.CurrentThread.ManagedThreadId;
        }

        private static String GetCallingMethodFullName(int depth = 2)
        {
            StackTrace stackTrace = new StackTrace();
            // Frame 0 is this method and frame 1 its caller, so the default depth of 2 names the
            // caller's caller.
            var callingMethod = stackTrace.GetFrame(depth).GetMethod();
            return callingMethod.ReflectedType.Name + "." + callingMethod.Name;
        }
    }
}
