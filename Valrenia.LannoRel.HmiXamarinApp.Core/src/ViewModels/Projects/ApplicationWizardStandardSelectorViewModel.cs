/*
 * Lets the user choose the standard for the application wizard for one material article. Prepare
 * stores the article, and Initialize reads that article's wizard application types from the
 * catalog on a worker thread, along with their display names. Two lists with matching indexes keep
 * each key next to its name. Choosing a name closes the screen with the matching key, cancelling
 * closes it with null, and catalog errors are logged and give an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MaterialCatalog.Controllers;
using MaterialCatalog.Database;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Projects
{
    /// <summary>
    /// The choice of the standard that the application wizard follows: the wizard application
    /// types that the catalog gives the material (named in the catalog's language). It answers the
    /// chosen type's key, or null when it is cancelled.
    /// </summary>
    public class ApplicationWizardStandardSelectorViewModel : MvxViewModel<string, string>
    {
        /// <summary>
        /// Category of the catalog's multi-language records that hold the names of wizard
        /// application types.
        /// </summary>
        private const string WizardAppTypeCategory = "wizard_app_type";

        private string material;
        /// <summary>
        /// keys[i] is the catalog key whose display name is standards[i]; both lists are replaced
        /// together in Initialize.
        /// </summary>
        private List<string> keys = new List<string>();
        private List<string> standards = new List<string>();

        public ApplicationWizardStandardSelectorViewModel(IMvxNavigationService navigationService)
        {
            // Maps the chosen name back to its key by position. IndexOf takes the first match, so
            // when two types share a name, the first one's key is answered.
            SelectCommand = new MvxAsyncCommand<string>(name => navigationService.Close(this, keys[standards.IndexOf(name)]));
            CancelCommand = new MvxAsyncCommand(() => navigationService.Close(this, null));
        }

        public string Material => material;

        /// <summary>
        /// The names of the standards, in the catalog's order.
        /// </summary>
        public List<string> Standards
        {
            get => standards;
            private set => SetProperty(ref standards, value);
        }

        public IMvxCommand<string> SelectCommand { get; }

        public IMvxCommand CancelCommand { get; }

        public override void Prepare(string parameter)
        {
            material = parameter;
        }

        public override async Task Initialize()
        {
            // With no article both lists stay empty, so the screen offers nothing to select.
            if (string.IsNullOrEmpty(material))
            {
                return;
            }

            var found = await Task.Run(() => StandardsOf(material));
            // keys is filled before Standards raises its change, so every name the view can show
            // already has its key.
            keys = found.Select(standard => standard.Key).ToList();
            Standards = found.Select(standard => standard.Name).ToList();
        }

        private static List<(string Key, string Name)> StandardsOf(string article)
        {
            var repository = Mvx.IoCProvider.Resolve<CatalogRepository>();
            var database = Mvx.IoCProvider.Resolve<CatalogDatabaseFactory>();
            try
            {
                List<string> types;
                // The connection is only used to read the types and is disposed before the names
                // are looked up.
                using (var connection = database.GetConnectedDatabase(nameof(ApplicationWizardStandardSelectorViewModel)))
                {
                    types = new ProductsController(repository, database, null, null, false).GetWizardAppTypesByArticle(article, connection);
                }

                var language = repository.LanguagePriority;
                return types.Select(key =>
                {
                    // Takes the first record of the wizard category with this key and reads the
                    // primary language's field, or the fallback's only when that is null. An empty
                    // or missing name shows the key itself: key "A" with no record gives ("A",
                    // "A").
                    var translation = repository.multiLang?.Values.FirstOrDefault(record =>
                        record.getFieldString("category") == WizardAppTypeCategory && record.getFieldString("value_key") == key);
                    var name = translation?.getFieldString(language.PrimaryLanguageCode())
                        ?? translation?.getFieldString(language.FallbackLanguageCode());
                    return (key, string.IsNullOrEmpty(name) ? key : name);
                }).ToList();
            }
            catch (Exception e)
            {
                // Any catalog error ends here, so Initialize gets an empty list rather than an
                // exception.
                LannorelLogger.Instance.Error($"Wizard standards of {article}: {e.Message}");
                return new List<(string, string)>();
            }
        }
    }
}
