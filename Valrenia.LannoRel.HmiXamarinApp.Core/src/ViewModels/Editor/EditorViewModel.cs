using System.IO;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json.Linq;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.ProjectInfo;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Editor
{
    /// <summary>
    /// The label editor, a page of the app's web content. The page asks for the project it edits
    /// (Project) and saves it through the save dialog (SaveProject).
    /// </summary>
    public class EditorViewModel : MvxViewModel<EditorViewModelParameter>
    {
        private readonly IMvxNavigationService navigationService;

        public EditorViewModel(IMvxNavigationService navigationService)
        {
            this.navigationService = navigationService;
            BackPressedCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        /// <summary>
        /// Path of the editor page.
        /// </summary>
        public string BasePath => Path.Combine(DataSynchronizationService.WebContentPath, Constants.EditorPage);

        public EditorViewModelParameter CurrentEditorViewModelParameter { get; private set; }

        /// <summary>
        /// Leaves the editor.
        /// </summary>
        public IMvxCommand BackPressedCommand { get; }

        public override void Prepare(EditorViewModelParameter parameter)
        {
            CurrentEditorViewModelParameter = parameter ?? new EditorViewModelParameter();
        }

        /// <summary>
        /// Takes back the parameter that a recreated editor screen kept.
        /// </summary>
        public void RestoreEditorViewModelParameter(EditorViewModelParameter parameter)
        {
            CurrentEditorViewModelParameter = parameter;
        }

        /// <summary>
        /// The project edited, for the page: its file's name, path, material, application type and
        /// content; a new project has no name or path.
        /// </summary>
        public JObject Project()
        {
            var parameter = CurrentEditorViewModelParameter ?? new EditorViewModelParameter();
            var file = parameter.ProjectPath != null && File.Exists(parameter.ProjectPath) ? ProjectFileInfo.Read(parameter.ProjectPath) : null;
            return new JObject
            {
                ["name"] = file?.Name,
                ["path"] = file?.FilePath,
                ["material"] = file != null ? file.Material : parameter.Material,
                ["applicationType"] = file != null ? file.ApplicationType : parameter.ApplicationType,
                ["content"] = file != null ? file.Content : parameter.Content,
            };
        }

        /// <summary>
        /// Asks where to save the page's content (a "content" value, and optionally the "material")
        /// with the save dialog, starting in the project's folder under its name. Returns the saved
        /// file's path, which the editor edits from then on, or null when the dialog was cancelled.
        /// </summary>
        public async Task<string> SaveProject(JObject data)
        {
            var project = Project();
            var path = (string)project["path"];
            var saved = await navigationService.Navigate<SaveProjectViewModel, SaveProjectParameter, string>(new SaveProjectParameter
            {
                FolderPath = path != null ? Path.GetDirectoryName(path) : ProjectsService.RootPath,
                Name = (string)project["name"],
                Material = (string)data?["material"] ?? (string)project["material"],
                ApplicationType = (string)project["applicationType"],
                Content = data?["content"],
            });
            if (saved != null)
            {
                CurrentEditorViewModelParameter = new EditorViewModelParameter { ProjectPath = saved };
            }

            return saved;
        }
    }
}
