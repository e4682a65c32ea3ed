using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.ProjectInfo
{
    /// <summary>
    /// A project file (*.mproj) in the app's projects folder. The project's name is the file's
    /// name; the file holds a JSON object with the article of the project's material, the wizard
    /// application type of a project the application wizard made, and the label content the editor
    /// keeps. Its thumbnail is a PNG file of the same name beside it.
    /// </summary>
    public class ProjectFileInfo
    {
        public ProjectFileInfo(string filePath)
        {
            FilePath = filePath;
        }

        [JsonIgnore]
        public string FilePath { get; }

        [JsonIgnore]
        public string Name => Path.GetFileNameWithoutExtension(FilePath);

        [JsonIgnore]
        public string ThumbnailPath => Path.ChangeExtension(FilePath, ".png");

        [JsonProperty("material")]
        public string Material { get; set; }

        [JsonProperty("applicationType")]
        public string ApplicationType { get; set; }

        [JsonProperty("content")]
        public JToken Content { get; set; }

        /// <summary>
        /// Reads the file; a file that holds no such JSON object (a project in another form) is
        /// shown by its name alone.
        /// </summary>
        public static ProjectFileInfo Read(string filePath)
        {
            var info = new ProjectFileInfo(filePath);
            try
            {
                JsonConvert.PopulateObject(File.ReadAllText(filePath), info);
            }
            catch (JsonException)
            {
            }

            return info;
        }

        public void Write()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
