using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels
{
    /// <summary>
    /// What the editor opens: a project file, or a new project (of a material, made by the
    /// application wizard, with content to start from).
    /// </summary>
    public class EditorViewModelParameter
    {
        /// <summary>
        /// The project file to edit; null for a new project.
        /// </summary>
        [JsonProperty("projectPath")]
        public string ProjectPath { get; set; }

        [JsonProperty("material")]
        public string Material { get; set; }

        [JsonProperty("applicationType")]
        public string ApplicationType { get; set; }

        [JsonProperty("content")]
        public JToken Content { get; set; }
    }
}
