/*
 * Takes the material from the navigation bundle under ProjectManagementViewModel.MaterialKey and
 * lists the projects of that material; selecting one opens its file in the editor. The base class
 * reads the list through ReadProjects when the tab appears and after changes to the projects.
 */
using System.Collections.Generic;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Editor;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// The projects that match the inserted material (the bundle's "material"), of any folder; a
    /// tapped one opens in the editor.
    /// </summary>
    public class MatchMaterialProjectsViewModel : MatchProjectsViewModel
    {
        public MatchMaterialProjectsViewModel(IMvxNavigationService navigationService)
        {
            ProjectSelectedCommand = new MvxAsyncCommand<ProjectCell>(project => navigationService.Navigate<EditorViewModel, EditorViewModelParameter>(
                new EditorViewModelParameter { ProjectPath = project.FilePath }));
        }

        public string Material { get; private set; }

        public IMvxCommand<ProjectCell> ProjectSelectedCommand { get; }

        protected override IEnumerable<ProjectCell> ReadProjects()
        {
            return ProjectsService.Current.ProjectsOfMaterial(Material);
        }

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            // A missing bundle, data or key leaves Material null, and the list is then whatever
            // ProjectsOfMaterial returns for null.
            Material = parameters?.Data != null && parameters.Data.TryGetValue(ProjectManagementViewModel.MaterialKey, out var material) ? material : null;
        }
    }
}
