using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers;
using Valrenia.LannoRel.HmiXamarinApp.Core.Messenger;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.Catalog;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// Installs the data that ships with the app: the web content goes to the "webcontent" folder
    /// and the catalog database is built from the shipped catalog script in the "catalog" folder,
    /// both in the app's personal folder. The data version file is written last, so data counts as
    /// ready only once both parts are in place. Newer data comes from the data server whose address
    /// the setting DATA_SERVER_URL holds: data/version.txt names its version, data/package.zip holds
    /// catalog.sql and the web content (webcontent/...), installed the same way.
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

        /// <summary>
        /// The setting (environment variable) that holds the data server's address.
        /// </summary>
        public const string DataServerUrlSetting = "DATA_SERVER_URL";

        private const string VersionPath = "data/version.txt";
        private const string PackagePath = "data/package.zip";
        private const string PackageFileName = "package.zip";
        private const string CatalogScriptName = "catalog.sql";
        private const string UpdateFolderName = "data.update";

        private readonly SemaphoreSlim installGate = new SemaphoreSlim(1, 1);
        private readonly HttpClient http = new HttpClient();
        private volatile bool running;
        private TaskCompletionSource<bool> resumed;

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
        /// The newest data version the data server offered at the last look; null when none was
        /// found (no server, unreachable, no version).
        /// </summary>
        public string AvailableDataVersion { get; private set; }

        /// <summary>
        /// Asks the data server for its data version and tells whether it is newer than the
        /// installed one. Without a server, or when it cannot be reached, no newer version exists.
        /// </summary>
        public async Task<bool> IsNewVersionAvailable()
        {
            var server = ServerUrl;
            AvailableDataVersion = null;
            if (server == null)
            {
                return false;
            }

            try
            {
                AvailableDataVersion = (await http.GetStringAsync(new Uri(server, VersionPath))).Trim();
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                LannorelLogger.Instance.Error($"Data synchronisation: no data version from the server: {e.Message}");
                return false;
            }

            return IsNewer(AvailableDataVersion, InstalledDataVersion);
        }

        /// <summary>
        /// Versions are dot-separated numbers ("2", "1.10") compared part by part, missing parts
        /// counting as 0; a version that is not such a number is never newer.
        /// </summary>
        public static bool IsNewer(string available, string installed)
        {
            var a = ParseVersion(available);
            var b = ParseVersion(installed);
            if (a == null || b == null)
            {
                return false;
            }

            for (var i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                var x = i < a.Length ? a[i] : 0;
                var y = i < b.Length ? b[i] : 0;
                if (x != y)
                {
                    return x > y;
                }
            }

            return false;
        }

        /// <summary>
        /// Shows the progress dialog, downloads the server's data package and installs it in place
        /// of the installed data, then publishes Completed; any failure publishes Error and leaves
        /// the installed data as it was. One synchronisation runs at a time.
        /// </summary>
        public async Task SynchStart()
        {
            if (running)
            {
                return;
            }

            running = true;
            try
            {
                Publish(DataSynchStatus.SyncStarted);
                var progress = new SyncDataProgressViewModel();
                ProgressViewModel = progress;
                await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate(progress);

                var status = DataSynchStatus.Completed;
                try
                {
                    await Synchronise(progress);
                }
                catch (Exception e)
                {
                    LannorelLogger.Instance.Error($"Data synchronisation failed: {e.Message}");
                    status = DataSynchStatus.Error;
                }
                finally
                {
                    DeleteUpdateFolder();
                }

                Publish(status);
            }
            finally
            {
                running = false;
            }
        }

        /// <summary>
        /// Lets a paused synchronisation carry on; nothing happens when none is paused.
        /// </summary>
        public Task SynchResume()
        {
            Interlocked.Exchange(ref resumed, null)?.TrySetResult(true);
            return Task.CompletedTask;
        }

        private static Uri ServerUrl =>
            Environment.GetEnvironmentVariable(DataServerUrlSetting) is { Length: > 0 } url ? new Uri(url) : null;

        private static string UpdateFolderPath => IOHelper.GetPersonalDirectoryPath(UpdateFolderName);

        private async Task Synchronise(SyncDataProgressViewModel progress)
        {
            var server = ServerUrl ?? throw new InvalidOperationException("no data server is configured");
            var version = (await http.GetStringAsync(new Uri(server, VersionPath))).Trim();
            if (ParseVersion(version) == null)
            {
                throw new InvalidDataException($"the server's data version \"{version}\" is no version");
            }

            LannorelLogger.Instance.Debug($"Data synchronisation: downloading data version {version}");
            DeleteUpdateFolder();
            Directory.CreateDirectory(UpdateFolderPath);
            var package = Path.Combine(UpdateFolderPath, PackageFileName);
            using (var response = await http.GetAsync(new Uri(server, PackagePath), HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                var total = response.Content.Headers.ContentLength ?? 0;
                using (var body = await response.Content.ReadAsStreamAsync())
                using (var file = File.Create(package))
                {
                    var buffer = new byte[81920];
                    long received = 0;
                    int read;
                    while ((read = await body.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await file.WriteAsync(buffer, 0, read);
                        received += read;
                        progress.ReportDownload(received, total);
                        await PauseInBackground();
                    }
                }
            }

            await PauseInBackground();
            progress.ReportInstalling();
            LannorelLogger.Instance.Debug($"Data synchronisation: installing data version {version}");
            await installGate.WaitAsync();
            try
            {
                await Task.Run(() => InstallPackage(package, version));
            }
            finally
            {
                installGate.Release();
            }

            AvailableDataVersion = version;
            LannorelLogger.Instance.Debug($"Data synchronisation: data version {version} installed");
        }

        /// <summary>
        /// While the app is in the background the synchronisation waits: it publishes Pause and goes
        /// on once SynchResume is called.
        /// </summary>
        private async Task PauseInBackground()
        {
            if (!Mvx.IoCProvider.Resolve<IApplication>().IsInBackground)
            {
                return;
            }

            var resume = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            resumed = resume;
            LannorelLogger.Instance.Debug("Data synchronisation: paused");
            Publish(DataSynchStatus.Pause);
            await resume.Task;
            LannorelLogger.Instance.Debug("Data synchronisation: resumed");
        }

        /// <summary>
        /// Unpacks the package (catalog.sql and webcontent/ with index.html) and builds the new
        /// catalog database beside the installed data; only when all of it is ready are the web
        /// content and the database put in place and the version recorded.
        /// </summary>
        private static void InstallPackage(string package, string version)
        {
            var unpacked = Path.Combine(UpdateFolderPath, "package");
            ZipFile.ExtractToDirectory(package, unpacked);
            var script = Path.Combine(unpacked, CatalogScriptName);
            var webContent = Path.Combine(unpacked, Constants.WebContentFolderName);
            if (!File.Exists(script) || !File.Exists(Path.Combine(webContent, Constants.IndexPage)))
            {
                throw new InvalidDataException($"the package lacks {CatalogScriptName} or {Constants.WebContentFolderName}/{Constants.IndexPage}");
            }

            var stagedCatalog = Path.Combine(UpdateFolderPath, Constants.CatalogDatabaseName);
            BuildCatalog(File.ReadAllText(script), stagedCatalog);
            ReplaceFolder(webContent, WebContentPath);
            File.Move(stagedCatalog, CatalogDatabasePath, true);

            // Pooled connections still hold the replaced database file open.
            SqliteConnection.ClearAllPools();
            File.WriteAllText(DataVersionFilePath, version);
        }

        private static int[] ParseVersion(string version)
        {
            var parts = (version ?? string.Empty).Trim().Split('.');
            var numbers = new int[parts.Length];
            for (var i = 0; i < parts.Length; i++)
            {
                if (!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out numbers[i]))
                {
                    return null;
                }
            }

            return numbers;
        }

        private static void DeleteUpdateFolder()
        {
            if (Directory.Exists(UpdateFolderPath))
            {
                Directory.Delete(UpdateFolderPath, true);
            }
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

            ReplaceFolder(staging, target);
        }

        private static void ReplaceFolder(string source, string target)
        {
            if (Directory.Exists(target))
            {
                Directory.Delete(target, true);
            }

            Directory.Move(source, target);
        }

        /// <summary>
        /// Builds the catalog database from the shipped script, then puts the file in place of the
        /// installed one.
        /// </summary>
        private static void InstallCatalog(Assembly assembly)
        {
            using (var resource = assembly.GetManifestResourceStream(CatalogScriptResource))
            using (var reader = new StreamReader(resource))
            {
                var staging = CatalogDatabasePath + StagingSuffix;
                BuildCatalog(reader.ReadToEnd(), staging);
                File.Move(staging, CatalogDatabasePath, true);
            }
        }

        /// <summary>
        /// Runs the catalog script on a new database file.
        /// </summary>
        private static void BuildCatalog(string script, string staging)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(staging));
            if (File.Exists(staging))
            {
                File.Delete(staging);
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
        }
    }
}
