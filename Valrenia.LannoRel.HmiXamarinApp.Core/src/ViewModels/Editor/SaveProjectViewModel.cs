using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Editor
{
    /// <summary>
    /// Saving the edited project in a folder of the projects folder: the folders, then the projects
    /// of the chosen folder. A tapped folder is chosen, a tapped project gives its name (to save over
    /// it). It answers the saved file's path, or null when it is cancelled; a name that is no file
    /// name is not saved.
    /// </summary>
    public class SaveProjectViewModel : MvxViewModel<SaveProjectParameter, string>
    {
        private SaveProjectParameter parameter = new SaveProjectParameter();
        private ObservableCollection<object> files = new ObservableCollection<object>();
        private string folderPath;
        private string name;

        public SaveProjectViewModel(IMvxNavigationService navigationService)
        {
            ItemSelectedCommand = new MvxCommand<object>(Select);
            SaveCommand = new MvxAsyncCommand(
                async () =>
                {
                    var saved = ProjectsService.Current.Save(folderPath, Name, parameter.Material, parameter.ApplicationType, parameter.Content);
                    if (saved != null)
                    {
                        await navigationService.Close(this, saved);
                    }
                },
                () => !string.IsNullOrWhiteSpace(Name));
            CancelCommand = new MvxAsyncCommand(() => navigationService.Close(this, null));
        }

        /// <summary>
        /// The folders (the chosen one marked) and the projects of the chosen folder.
        /// </summary>
        public ObservableCollection<object> Files
        {
            get => files;
            private set => SetProperty(ref files, value);
        }

        public string FolderName => Files.OfType<FolderCell>().FirstOrDefault(folder => folder.IsSelected)?.Name;

        public string Name
        {
            get => name;
            set
            {
                SetProperty(ref name, value);
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        public IMvxCommand<object> ItemSelectedCommand { get; }

        public IMvxCommand SaveCommand { get; }

        public IMvxCommand CancelCommand { get; }

        public override void Prepare(SaveProjectParameter parameter)
        {
            this.parameter = parameter ?? new SaveProjectParameter();
            name = this.parameter.Name;
            Load(this.parameter.FolderPath ?? ProjectsService.RootPath);
        }

        private void Select(object item)
        {
            if (item is FolderCell folder)
            {
                Load(folder.Path);
            }
            else if (item is ProjectCell project)
            {
                Name = project.Name;
            }
        }

        private void Load(string path)
        {
            folderPath = path;
            var items = new List<object>(ProjectsService.Current.Folders(path, false));
            items.AddRange(ProjectsService.Current.Projects(path));
            Files = new ObservableCollection<object>(items);
            RaisePropertyChanged(nameof(FolderName));
        }
    }
}
