using System.IO;
using MvvmCross.ViewModels;
using Newtonsoft.Json.Linq;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// The application wizard, a page of the app's web content. The page asks for what it starts
    /// with (Start); what it makes it hands to the editor.
    /// </summary>
    public class WizardViewModel : MvxViewModel<WizardParameter>
    {
        private WizardParameter parameter = new WizardParameter();

        /// <summary>
        /// Path of the wizard page.
        /// </summary>
        public string BasePath => Path.Combine(DataSynchronizationService.WebContentPath, Constants.WizardPage);

        public override void Prepare(WizardParameter parameter)
        {
            this.parameter = parameter ?? new WizardParameter();
        }

        /// <summary>
        /// The material, the application type and the wizard project the wizard starts with.
        /// </summary>
        public JObject Start()
        {
            return JObject.FromObject(parameter);
        }
    }
}
