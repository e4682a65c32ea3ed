/*
 * Builds SQLite catalog databases from the shipped data/catalog.sql in fresh temporary folders,
 * then wires repositories and controllers over them as the app does. The shared database is built
 * once, when DbPath is first used. Build with extra SQL gives a separate copy for tests that need
 * changed data.
 */
using MaterialCatalog;
using MaterialCatalog.Controllers;
using MaterialCatalog.Database;
using Microsoft.Data.Sqlite;

namespace MaterialCatalog.Tests
{
    /// <summary>
    /// The catalog database built from the shipped data/catalog.sql, wired as the app wires it.
    /// </summary>
    public static class ShippedCatalog
    {
        /// <summary>
        /// Lazy builds the shared file once, on the first DbPath access. Its default mode is
        /// thread-safe, so concurrent first calls still build one file.
        /// </summary>
        private static readonly Lazy<string> shipped = new Lazy<string>(() => Build("catalog.db"));

        public static string DbPath => shipped.Value;

        /// <summary>Builds a database file from the shipped script, then runs the extra SQL.</summary>
        public static string Build(string fileName, string extraSql = null)
        {
            // A new GUID folder on every call keeps each database file apart, so one test's writes
            // or extra SQL never reach another test.
            var dir = Path.Combine(Path.GetTempPath(), "MaterialCatalog.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, fileName);
            using (var connection = new SqliteConnection("Data Source=" + path))
            {
                connection.Open();
                using var command = connection.CreateCommand();
                // The script and the extra SQL run as one command. The appended SQL therefore runs
                // after the catalog exists and can change its rows.
                command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "catalog.sql")) + (extraSql ?? string.Empty);
                command.ExecuteNonQuery();
            }
            return path;
        }

        /// <summary>
        /// The repository is returned only after BuildDefaultData and then BuildFiltersDataOpt have
        /// completed, in that order.
        /// </summary>
        public static async Task<CatalogRepository> Repository(string dbPath = null, string primary = "de_DE", string secondary = "en_US", string fallback = "en_US")
        {
            var repo = new CatalogRepository(new CatalogDatabaseFactory(dbPath ?? DbPath), new Languages(primary, secondary, fallback));
            await repo.BuildDefaultData();
            await repo.BuildFiltersDataOpt();
            return repo;
        }

        public static async Task<ProductsController> Products(string dbPath = null, IMatfilePlatformAccessManager platform = null)
        {
            var repo = await Repository(dbPath);
            // The controller gets its own factory over the same path the repository uses, so both
            // read the same file.
            return new ProductsController(repo, new CatalogDatabaseFactory(dbPath ?? DbPath), platform, Path.GetTempPath(), false);
        }

        /// <summary>
        /// Returns the language codes exactly as passed, letting tests choose which translation has
        /// priority.
        /// </summary>
        private class Languages(string primary, string secondary, string fallback) : ITranslationLanguagePriority
        {
            public string PrimaryLanguageCode() => primary;
            public string SecondaryLanguageCode() => secondary;
            public string FallbackLanguageCode() => fallback;
        }
    }
}
