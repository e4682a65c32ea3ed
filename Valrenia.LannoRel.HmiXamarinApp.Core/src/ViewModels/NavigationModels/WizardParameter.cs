using Newtonsoft.Json;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels
{
    /// <summary>
    /// What the application wizard starts with: the material, the application type (the wizard's
    /// standard) and, for a wizard project made before, its file.
    /// </summary>
    public class WizardParameter
    {
        [JsonProperty("material")]
        public string Material { get; set; }

        [JsonProperty("applicationType")]
        public string ApplicationType { get; set; }

        [JsonProperty("projectPath")]
        public string ProjectPath { get; set; }
    }
}
