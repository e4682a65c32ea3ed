using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers;
using Valrenia.LannoRel.HmiXamarinApp.Core.Messenger;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.Catalog;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// Installs the data that ships with the app: the web content goes to the "webcontent" folder
    /// and the catalog database is built from the shipped catalog script in the "catalog" folder,
    /// both in the app's personal folder. The data version file is written last, so data counts as
    /// ready only once both parts are in place.
    /// </summary>
    public class DataSynchronizationService : IDataSynchronizationService
    {
        /// <summary>
        /// Version of the default data that ships with the app.
        /// </summary>
        public const string DefaultDataVersion = "1";

        private const string WebContentResourcePrefix = "DefaultData/webcontent/";
        private const string CatalogScriptResource = "DefaultData/catalog/catalog.sql";
        private const string StagingSuffix = ".new";

        private readonly SemaphoreSlim installGate = new SemaphoreSlim(1, 1);

        public static string WebContentPath => IOHelper.GetPersonalDirectoryPath(Constants.WebContentFolderName);

        public static string CatalogDatabasePath => IOHelper.GetFilePath(Constants.CatalogDatabaseName, Constants.CatalogFolderName);

        public static string DataVersionFilePath => IOHelper.GetFilePath(Constants.DataVersionFileName, string.Empty);

        public bool IsDefaultDataReady =>
            File.Exists(DataVersionFilePath)
            && File.Exists(Path.Combine(WebContentPath, Constants.IndexPage))
            && File.Exists(CatalogDatabasePath);

        public string InstalledDataVersion =>
            File.Exists(DataVersionFilePath) ? File.ReadAllText(DataVersionFilePath).Trim() : null;

        public IMvxViewModel ProgressViewModel { get; protected set; }

        public async Task ExtractData()
        {
            await installGate.WaitAsync();
            try
            {
                await Task.Run(() =>
                {
                    LannorelLogger.Instance.Debug("Default data: extracting");
                    var assembly = typeof(DataSynchronizationService).Assembly;
                    InstallWebContent(assembly);
                    InstallCatalog(assembly);
                    File.WriteAllText(DataVersionFilePath, DefaultDataVersion);
                    LannorelLogger.Instance.Debug($"Default data: version {DefaultDataVersion} installed");
                });
            }
            finally
            {
                installGate.Release();
            }

            if (Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve<IMvxMessenger>(out var messenger))
            {
                messenger.Publish(new UpdateDefaultDataMessage(this, Constants.IndexPage));
            }
        }

        /// <summary>
        /// No data server is configured, so no newer data version exists.
        /// </summary>
        public Task<bool> IsNewVersionAvailable()
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Without a data server a synchronisation cannot run: it starts and fails at once, and the
        /// installed data stays as it is.
        /// </summary>
        public Task SynchStart()
        {
            Publish(DataSynchStatus.SyncStarted);
            LannorelLogger.Instance.Error("Data synchronisation: no data server is configured");
            Publish(DataSynchStatus.Error);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Nothing is paused while no synchronisation runs.
        /// </summary>
        public Task SynchResume()
        {
            return Task.CompletedTask;
        }

        private void Publish(DataSynchStatus status)
        {
            if (Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve<IMvxMessenger>(out var messenger))
            {
                messenger.Publish(new DataSynchModel(this, status));
            }
        }

        /// <summary>
        /// Writes the web content next to its folder first and then swaps the folders, so the
        /// installed content is never half written.
        /// </summary>
        private static void InstallWebContent(Assembly assembly)
        {
            var target = WebContentPath;
            var staging = target + StagingSuffix;
            if (Directory.Exists(staging))
            {
                Directory.Delete(staging, true);
            }

            Directory.CreateDirectory(staging);
            foreach (var resourceName in assembly.GetManifestResourceNames())
            {
                var name = resourceName.Replace('\\', '/');
                if (!name.StartsWith(WebContentResourcePrefix, StringComparison.Ordinal))
                {
                    continue;
                }

                var relativePath = name.Substring(WebContentResourcePrefix.Length).Replace('/', Path.DirectorySeparatorChar);
                var filePath = Path.Combine(staging, relativePath);
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                using (var resource = assembly.GetManifestResourceStream(resourceName))
                using (var file = File.Create(filePath))
                {
                    resource.CopyTo(file);
                }
            }

            if (Directory.Exists(target))
            {
                Directory.Delete(target, true);
            }

            Directory.Move(staging, target);
        }

        /// <summary>
        /// Builds the catalog database by running the shipped script on a new database file, then
        /// puts the file in place of the installed one.
        /// </summary>
        private static void InstallCatalog(Assembly assembly)
        {
            var target = CatalogDatabasePath;
            var staging = target + StagingSuffix;
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            if (File.Exists(staging))
            {
                File.Delete(staging);
            }

            string script;
            using (var resource = assembly.GetManifestResourceStream(CatalogScriptResource))
            using (var reader = new StreamReader(resource))
            {
                script = reader.ReadToEnd();
            }

            var connectionString = new SqliteConnectionStringBuilder
            {
                DataSource = staging,
                Mode = SqliteOpenMode.ReadWriteCreate,
                Pooling = false,
            }.ToString();
            using (var connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                using (var command = connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText = script;
                    command.ExecuteNonQuery();
                    transaction.Commit();
                }
            }

            File.Move(staging, target, true);
        }
    }
}
