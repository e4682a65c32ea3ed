/*
 * Builds the JSON that starts the main page's web application and hands it to a script runner
 * supplied by the caller. GetJsAppInitDataToJson first makes sure the catalog's caches and filters
 * exist, blocking on their asynchronous builds, then fetches the first page of materials and
 * gathers them with the platform values, filters, data version and app update flag into one
 * object. Services come from the MvvmCross container when it has them; a missing one leaves its
 * value null or false.
 */
using System;
using MaterialCatalog;
using MaterialCatalog.Controllers;
using MaterialCatalog.Database;
using MaterialCatalog.Model.Product;
using MvvmCross;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers;
using Valrenia.LannoRel.HmiXamarinApp.Core.Platform;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Managers.Catalog
{
    /// <summary>
    /// Starts the web application of the main page with its init data: the platform's values, the
    /// installed data version, the catalog's filters and the first page of materials.
    /// </summary>
    public class JSApp
    {
        /// <summary>
        /// Number of materials on the first page that the init data holds.
        /// </summary>
        public const int FirstPageSize = 20;

        public JSApp(PlatformInfo platform)
        {
            Platform = platform;
        }

        /// <summary>
        /// Serialised as the "app" object of the init data.
        /// </summary>
        public PlatformInfo Platform { get; }

        /// <summary>
        /// The platform name is fixed to "android"; the other values come from the caller.
        /// </summary>
        public static JSApp SetupAndroid(string locale, bool isPhone, bool hasCamera, string versionName)
        {
            return new JSApp(new PlatformInfo
            {
                Platform = "android",
                Locale = locale,
                IsPhone = isPhone,
                HasCamera = hasCamera,
                VersionName = versionName,
            });
        }

        /// <summary>
        /// Hands the script window.initApp(initData) to runJs and returns its answer.
        /// </summary>
        public bool Start(CatalogRepository repository, Func<string, bool> runJs)
        {
            // The init data is a JSON literal in the script, so the page receives an object, not a
            // string.
            var script = $"window.initApp({GetJsAppInitDataToJson(repository)});";
            LannorelLogger.Instance.Debug("JS app: starting the web application");
            // The result is whatever runJs reports; no check is added here.
            return runJs(script);
        }

        public string GetJsAppInitDataToJson(CatalogRepository repository)
        {
            // Must come before the fetch and GetFilters below, which read these caches.
            BuildCatalogCaches(repository);
            var products = CreateProductsController(repository);
            // page 1 with per_page 20 asks for the first twenty materials.
            var materials = products.FetchMaterialsList(new ProductRequest
            {
                page = 1,
                per_page = FirstPageSize,
            });

            // The container may be null; the null-conditional calls then leave both services null.
            var container = Mvx.IoCProvider;
            IDataSynchronizationService dataSynchronizationService = null;
            IAppUpdateService appUpdateService = null;
            container?.TryResolve(out dataSynchronizationService);
            container?.TryResolve(out appUpdateService);

            var initData = new JObject
            {
                ["app"] = JObject.FromObject(Platform),
                ["dataVersion"] = dataSynchronizationService?.InstalledDataVersion,
                ["newAppVersionAvailable"] = appUpdateService?.AvailableNewAppVersion ?? false,
                ["filters"] = JArray.FromObject(repository.GetFilters()),
                ["materials"] = JObject.FromObject(materials),
            };
            // Formatting.None keeps the JSON on one line for embedding in the script.
            return initData.ToString(Formatting.None);
        }

        /// <summary>
        /// The catalog's lists need its caches; they are built here when the caller has not done
        /// so.
        /// </summary>
        private static void BuildCatalogCaches(CatalogRepository repository)
        {
            // Each build runs only when its result is absent, so repeated starts skip finished
            // work.
            if (!repository.IsCacheReady)
            {
                // GetResult blocks the caller until the build ends and rethrows its exception
                // unwrapped.
                repository.BuildDefaultData().GetAwaiter().GetResult();
            }

            if (repository.filters == null)
            {
                repository.BuildFiltersDataOpt().GetAwaiter().GetResult();
            }
        }

        private static ProductsController CreateProductsController(CatalogRepository repository)
        {
            var container = Mvx.IoCProvider;
            CatalogDatabaseFactory factory = null;
            IMatfilePlatformAccessManager matfilePlatformAccessManager = null;
            // Without a container or a registered factory, one is made over the catalog database
            // path.
            if (container == null || !container.TryResolve(out factory))
            {
                factory = new CatalogDatabaseFactory(DataSynchronizationService.CatalogDatabasePath);
            }

            // The access manager stays null when not registered and is passed on as such.
            container?.TryResolve(out matfilePlatformAccessManager);
            // The path is built whether or not the folder exists yet.
            var productImagesPath = IOHelper.GetPersonalDirectoryPath(
                System.IO.Path.Combine(Constants.CatalogFolderName, Constants.ProductImagesFolderName));
            return new ProductsController(repository, factory, matfilePlatformAccessManager, productImagesPath, false);
        }
    }
}
