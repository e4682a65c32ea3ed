using System.IO;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// The application wizard, a page of the app's web content.
    /// </summary>
    public class WizardViewModel : BaseViewModel
    {
        /// <summary>
        /// Path of the wizard page.
        /// </summary>
        public string BasePath => Path.Combine(DataSynchronizationService.WebContentPath, Constants.WizardPage);
    }
}
