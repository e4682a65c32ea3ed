/*
 * Applies the app's migrations that the database has no record of yet, on a background task,
 * lowest version first. It opens the database at DatabasePath through the injected IDatabase and
 * reads the versions recorded in applied_migration. It runs each missing migration together with
 * the insert of its record in one transaction, so a failing migration leaves no record and is
 * tried again on the next call. The lock makes concurrent calls on the same instance run one after
 * another.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers;
using Valrenia.LannoRel.HmiXamarinApp.Core.Repositories;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Migrations
{
    /// <summary>
    /// Brings the app's data up to date: applies, in the order of their versions, the migrations
    /// that the app's database does not yet record, each with its record in one transaction.
    /// </summary>
    public class MigrationsManager
    {
        private readonly IDatabase database;
        /// <summary>
        /// Serialises ExecuteAllMigrations calls on this instance, so two runs never both see a
        /// version as missing.
        /// </summary>
        private readonly object gate = new object();

        public MigrationsManager(IDatabase database)
        {
            this.database = database;
        }

        public static string DatabasePath => IOHelper.GetFilePath(Constants.AppDatabaseName, string.Empty);

        /// <summary>
        /// The app's migrations.
        /// </summary>
        protected virtual IEnumerable<IMigration> Migrations => new IMigration[]
        {
            new CreateProjectsFolderMigration(),
        };

        /// <summary>
        /// Applies the migrations not applied yet and returns how many were applied.
        /// </summary>
        public Task<int> ExecuteAllMigrations()
        {
            return Task.Run(() =>
            {
                lock (gate)
                {
                    // SQLite cannot create the database file unless its folder already exists.
                    Directory.CreateDirectory(Path.GetDirectoryName(DatabasePath));
                    using (var connection = database.GetConnection(DatabasePath))
                    {
                        // Creates the record table on the first run and keeps the existing table
                        // on later runs.
                        connection.CreateTable<AppliedMigration>();
                        var applied = new HashSet<int>(connection.Table<AppliedMigration>().ToList().Select(m => m.Version));

                        var count = 0;
                        // Sorting keeps version order whatever order Migrations lists them in;
                        // e.g. with {1} recorded and versions 2 and 1 listed, only 2 is applied
                        // and the count is 1.
                        foreach (var migration in Migrations.OrderBy(m => m.Version))
                        {
                            if (applied.Contains(migration.Version))
                            {
                                continue;
                            }

                            connection.RunInTransaction(() =>
                            {
                                migration.Apply(connection);
                                connection.Insert(new AppliedMigration
                                {
                                    Version = migration.Version,
                                    Name = migration.Name,
                                    AppliedAt = System.DateTime.UtcNow,
                                });
                            });
                            applied.Add(migration.Version);
                            count++;
                            LannorelLogger.Instance.Debug($"Migration {migration.Version} {migration.Name} applied");
                        }

                        return count;
                    }
                }
            });
        }
    }
}
