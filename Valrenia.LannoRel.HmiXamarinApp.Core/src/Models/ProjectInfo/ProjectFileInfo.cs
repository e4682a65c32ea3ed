using System.IO;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.ProjectInfo
{
    /// <summary>
    /// A project file (*.mproj) in the app's projects folder.
    /// </summary>
    public class ProjectFileInfo
    {
        public ProjectFileInfo(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }

        public string Name => Path.GetFileNameWithoutExtension(FilePath);
    }
}
