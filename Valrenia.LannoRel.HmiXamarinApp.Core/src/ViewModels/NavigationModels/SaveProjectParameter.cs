using Newtonsoft.Json.Linq;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels
{
    /// <summary>
    /// The edited project to save: the folder and name it starts with, and what the file holds.
    /// </summary>
    public class SaveProjectParameter
    {
        public string FolderPath { get; set; }

        public string Name { get; set; }

        public string Material { get; set; }

        public string ApplicationType { get; set; }

        public JToken Content { get; set; }
    }
}
