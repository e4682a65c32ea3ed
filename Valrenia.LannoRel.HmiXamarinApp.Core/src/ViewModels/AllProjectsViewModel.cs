/*
 * Shows the projects folder's subfolders and the projects of the chosen folder, both read from
 * ProjectsService on every Load. folderPath is the only state shared between the commands; each
 * command changes it or the files, then calls Load to rebuild both lists. Choosing the last folder
 * entry creates a folder and moves into it. Tapping a project goes straight to the editor, except
 * in edit mode, where a list dialog picks open, rename or delete. The dialogs answer through
 * navigation results, and null means cancelled.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Editor;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// The folders of the projects folder and the projects of the chosen one. A tapped project
    /// opens in the editor; in the project management screen's edit mode it offers its actions
    /// (open, rename, delete) in a list dialog. The last folder entry asks for a new folder's name.
    /// </summary>
    public class AllProjectsViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService navigationService;
        private ObservableCollection<FolderCell> folders = new ObservableCollection<FolderCell>();
        private ObservableCollection<ProjectCell> projectList = new ObservableCollection<ProjectCell>();
        /// <summary>
        /// Starts at the projects folder and is kept between loads, so coming back to the screen
        /// shows the same folder.
        /// </summary>
        private string folderPath = ProjectsService.RootPath;

        public AllProjectsViewModel(IMvxNavigationService navigationService)
        {
            this.navigationService = navigationService;
            FolderSelectedCommand = new MvxAsyncCommand<FolderCell>(SelectFolder);
            ProjectSelectedCommand = new MvxAsyncCommand<ProjectCell>(SelectProject);
        }

        public ObservableCollection<FolderCell> Folders
        {
            get => folders;
            private set => SetProperty(ref folders, value);
        }

        public ObservableCollection<ProjectCell> ProjectList
        {
            get => projectList;
            set => SetProperty(ref projectList, value);
        }

        public IMvxCommand<FolderCell> FolderSelectedCommand { get; }

        public IMvxCommand<ProjectCell> ProjectSelectedCommand { get; }

        /// <summary>
        /// The lists are read again each time the screen shows, so projects saved meanwhile appear.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();
            Load();
        }

        private void Load()
        {
            // withCreateNew adds the create entry at the end, and folderPath decides which entry
            // is marked selected.
            Folders = new ObservableCollection<FolderCell>(ProjectsService.Current.Folders(folderPath, true));
            // A folder that does not exist gives an empty list, not an error.
            ProjectList = new ObservableCollection<ProjectCell>(ProjectsService.Current.Projects(folderPath));
        }

        private async Task SelectFolder(FolderCell folder)
        {
            var path = folder.Path;
            // The create entry has a null path, so the real path only exists once the new folder
            // has been made.
            if (folder is CreateNewFolderCell)
            {
                var name = await AskText(TextSource.GetText("NewFolder"), TextSource.GetText("FolderName"), null);
                // Both a cancelled dialog (null) and a name CreateFolder rejects (invalid or
                // already taken) end here, and the current folder stays as it was.
                path = name == null ? null : ProjectsService.Current.CreateFolder(name);
                if (path == null)
                {
                    return;
                }
            }

            // Setting the path and reloading moves the selection mark and the project list
            // together.
            folderPath = path;
            Load();
        }

        private async Task SelectProject(ProjectCell project)
        {
            if (!ProjectsService.Current.EditMode)
            {
                await OpenInEditor(project);
                return;
            }

            var actions = new List<string> { TextSource.GetText("Open"), TextSource.GetText("Rename"), TextSource.GetText("Delete") };
            var action = await navigationService.Navigate<ListDialogViewModel, ListDialogParameter, string>(
                new ListDialogParameter { Title = project.Name, Items = actions });
            // The chosen text is mapped back to its position, e.g. "Rename" gives 1; a cancelled
            // dialog answers null, IndexOf gives -1 and no case runs.
            switch (actions.IndexOf(action))
            {
                case 0:
                    await OpenInEditor(project);
                    break;
                case 1:
                    var name = await AskText(TextSource.GetText("Rename"), TextSource.GetText("ProjectName"), project.Name);
                    // Reloads only when the rename happened; a rejected name leaves the lists
                    // unchanged.
                    if (name != null && ProjectsService.Current.Rename(project, name) != null)
                    {
                        Load();
                    }

                    break;
                case 2:
                    ProjectsService.Current.Delete(project);
                    Load();
                    break;
            }
        }

        private Task OpenInEditor(ProjectCell project)
        {
            // The editor gets only the file path and reads the project itself.
            return navigationService.Navigate<EditorViewModel, EditorViewModelParameter>(new EditorViewModelParameter { ProjectPath = project.FilePath });
        }

        private Task<string> AskText(string title, string hint, string text)
        {
            // text pre-fills the box: renaming starts from the project's name, a new folder from
            // nothing.
            return navigationService.Navigate<InputTextDialogViewModel, InputTextDialogParameter, string>(
                new InputTextDialogParameter { Title = title, Hint = hint, Text = text });
        }
    }
}
