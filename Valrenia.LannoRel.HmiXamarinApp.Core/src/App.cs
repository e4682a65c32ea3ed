using MaterialCatalog;
using MaterialCatalog.Database;
using MvvmCross;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Core
{
    /// <summary>
    /// The MvvmCross application: it registers the catalog and the discovery services that the
    /// views use and starts with the main screen.
    /// </summary>
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            var container = Mvx.IoCProvider;

            // The catalog reads the database that the default-data extraction puts in place, in
            // the device's language first.
            container.RegisterSingleton<ITranslationLanguagePriority>(new TranslationLanguagePriority());
            container.LazyConstructAndRegisterSingleton(
                () => new CatalogDatabaseFactory(DataSynchronizationService.CatalogDatabasePath));
            container.LazyConstructAndRegisterSingleton(
                () => new CatalogRepository(container.Resolve<CatalogDatabaseFactory>(), container.Resolve<ITranslationLanguagePriority>()));

            // The activities pause and resume the discovery manager of the HMI application, which
            // the platform creates.
            container.LazyConstructAndRegisterSingleton(
                () => container.Resolve<IHMIApplication>().DiscoveryManager as ICommonDiscoveryManager);

            RegisterAppStart<MainViewModel>();
        }
    }
}
