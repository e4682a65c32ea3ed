using System;
using System.IO;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.ProjectInfo;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects
{
    /// <summary>
    /// A project in a list of projects.
    /// </summary>
    public class ProjectCell
    {
        public ProjectCell(ProjectFileInfo project)
        {
            Project = project;
        }

        public ProjectFileInfo Project { get; }

        public string Name => Project.Name;

        public string FilePath => Project.FilePath;

        public string Material => Project.Material;

        /// <summary>
        /// File URI of the project's thumbnail; null when it has none.
        /// </summary>
        public string ThumbnailUrl => File.Exists(Project.ThumbnailPath) ? new Uri(Project.ThumbnailPath).AbsoluteUri : null;
    }
}
