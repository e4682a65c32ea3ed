using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MvvmCross.Localization;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.ProjectInfo;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// The app's projects folder (Constants.RootFolderName in the personal folder): its folders and
    /// project files, and what the project screens share while one is open (the material inserted
    /// in the printer and the edit mode).
    /// </summary>
    public sealed class ProjectsService
    {
        /// <summary>
        /// Subfolder of the projects folder that holds the favourite projects.
        /// </summary>
        public const string FavouritesFolderName = "Favourites";

        private static readonly IMvxLanguageBinder Texts = new MvxLanguageBinder(string.Empty, nameof(ProjectsService));

        private ProjectsService()
        {
        }

        public static ProjectsService Current { get; } = new ProjectsService();

        public static string RootPath => IOHelper.GetPersonalDirectoryPath(Constants.RootFolderName);

        /// <summary>
        /// Article of the material inserted in the printer, set by the project management screen.
        /// </summary>
        public string InsertedMaterial { get; set; }

        /// <summary>
        /// True while the project management screen is in edit mode.
        /// </summary>
        public bool EditMode { get; set; }

        /// <summary>
        /// Raised when a folder or a project was made, renamed, deleted or saved.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// The projects folder, the favourites, the other subfolders by name and, when asked, the
        /// entry that creates a folder. The folder at selectedPath is marked selected.
        /// </summary>
        public List<FolderCell> Folders(string selectedPath, bool withCreateNew)
        {
            Directory.CreateDirectory(RootPath);
            var favourites = Path.Combine(RootPath, FavouritesFolderName);
            var folders = new List<FolderCell>
            {
                new RootFolderCell(Texts.GetText("Root"), RootPath),
                new FavouriteFolderCell(Texts.GetText("Favourites"), favourites),
            };
            folders.AddRange(Directory.GetDirectories(RootPath)
                .Where(path => path != favourites)
                .OrderBy(path => path, StringComparer.OrdinalIgnoreCase)
                .Select(path => new FolderCell(Path.GetFileName(path), path)));
            if (withCreateNew)
            {
                folders.Add(new CreateNewFolderCell(Texts.GetText("NewFolder"), null));
            }

            foreach (var folder in folders)
            {
                folder.IsSelected = folder.Path != null && folder.Path == selectedPath;
            }

            return folders;
        }

        /// <summary>
        /// The projects of one folder by name; none when the folder does not exist.
        /// </summary>
        public List<ProjectCell> Projects(string folderPath)
        {
            return Directory.Exists(folderPath) ? Read(Directory.GetFiles(folderPath, "*" + Constants.ProjectFileExtension)) : new List<ProjectCell>();
        }

        /// <summary>
        /// The projects of the projects folder and all its subfolders.
        /// </summary>
        public List<ProjectCell> AllProjects()
        {
            return Directory.Exists(RootPath)
                ? Read(Directory.GetFiles(RootPath, "*" + Constants.ProjectFileExtension, SearchOption.AllDirectories))
                : new List<ProjectCell>();
        }

        /// <summary>
        /// The projects made with the material, of any folder.
        /// </summary>
        public List<ProjectCell> ProjectsOfMaterial(string material)
        {
            return AllProjects().Where(p => !string.IsNullOrEmpty(material) && string.Equals(p.Material, material, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// Makes a subfolder of the projects folder; returns its path, or null when the name is no
        /// valid new folder name.
        /// </summary>
        public string CreateFolder(string name)
        {
            var path = NewPath(RootPath, name, string.Empty);
            if (path != null)
            {
                Directory.CreateDirectory(path);
                Changed?.Invoke(this, EventArgs.Empty);
            }

            return path;
        }

        /// <summary>
        /// Renames the project (and its thumbnail) in its folder; returns the new path, or null when
        /// the name is no valid new project name there.
        /// </summary>
        public string Rename(ProjectCell project, string name)
        {
            var path = NewPath(Path.GetDirectoryName(project.FilePath), name, Constants.ProjectFileExtension);
            if (path == null)
            {
                return null;
            }

            File.Move(project.FilePath, path);
            if (File.Exists(project.Project.ThumbnailPath))
            {
                File.Move(project.Project.ThumbnailPath, Path.ChangeExtension(path, ".png"));
            }

            Changed?.Invoke(this, EventArgs.Empty);
            return path;
        }

        public void Delete(ProjectCell project)
        {
            File.Delete(project.FilePath);
            File.Delete(project.Project.ThumbnailPath);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Writes the project under the name in the folder, replacing a project of that name;
        /// returns its path, or null when the name is no valid file name.
        /// </summary>
        public string Save(string folderPath, string name, string material, string applicationType, Newtonsoft.Json.Linq.JToken content)
        {
            name = name?.Trim();
            if (!IsValidName(name))
            {
                return null;
            }

            Directory.CreateDirectory(folderPath);
            var project = new ProjectFileInfo(Path.Combine(folderPath, name + Constants.ProjectFileExtension))
            {
                Material = material,
                ApplicationType = applicationType,
                Content = content,
            };
            project.Write();
            Changed?.Invoke(this, EventArgs.Empty);
            return project.FilePath;
        }

        private static List<ProjectCell> Read(IEnumerable<string> files)
        {
            return files
                .OrderBy(Path.GetFileName, StringComparer.OrdinalIgnoreCase)
                .Select(file => new ProjectCell(ProjectFileInfo.Read(file)))
                .ToList();
        }

        private static string NewPath(string folder, string name, string extension)
        {
            name = name?.Trim();
            if (!IsValidName(name))
            {
                return null;
            }

            var path = Path.Combine(folder, name + extension);
            return File.Exists(path) || Directory.Exists(path) ? null : path;
        }

        private static bool IsValidName(string name)
        {
            return !string.IsNullOrEmpty(name) && name != "." && name != ".."
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name.IndexOfAny(new[] { '/', '\\' }) < 0;
        }
    }
}
