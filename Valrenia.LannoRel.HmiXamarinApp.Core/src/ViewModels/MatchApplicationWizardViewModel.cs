/*
 * Lists the wizard projects for the inserted material and sends both ways into the wizard through
 * OpenWizard, which passes the inserted material as read at that call. An existing project
 * supplies its own application type and file path, while a new one gets its type from the standard
 * selector and no path. The base class loads the list by calling ReadProjects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Projects;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// The wizard projects (projects the application wizard made) that match the inserted
    /// material; a tapped one opens in the wizard. A new wizard project starts with the choice of
    /// the wizard's standard for the material.
    /// </summary>
    public class MatchApplicationWizardViewModel : MatchProjectsViewModel
    {
        private readonly IMvxNavigationService navigationService;

        public MatchApplicationWizardViewModel(IMvxNavigationService navigationService)
        {
            this.navigationService = navigationService;
            ProjectSelectedCommand = new MvxAsyncCommand<ProjectCell>(project => OpenWizard(project.Project.ApplicationType, project.FilePath));
            NewWizardProjectCommand = new MvxAsyncCommand(NewWizardProject);
        }

        public IMvxCommand<ProjectCell> ProjectSelectedCommand { get; }

        public IMvxCommand NewWizardProjectCommand { get; }

        protected override IEnumerable<ProjectCell> ReadProjects()
        {
            // A null or empty application type leaves the project out; each remaining project
            // passes its type to OpenWizard when tapped.
            return ProjectsService.Current
                .ProjectsOfMaterial(ProjectsService.Current.InsertedMaterial)
                .Where(project => !string.IsNullOrEmpty(project.Project.ApplicationType));
        }

        private async Task NewWizardProject()
        {
            var standard = await navigationService.Navigate<ApplicationWizardStandardSelectorViewModel, string, string>(ProjectsService.Current.InsertedMaterial);
            // A null answer means the selector closed without a standard, and then no wizard
            // opens.
            if (standard != null)
            {
                await OpenWizard(standard, null);
            }
        }

        private Task OpenWizard(string applicationType, string projectPath)
        {
            return navigationService.Navigate<WizardViewModel, WizardParameter>(new WizardParameter
            {
                Material = ProjectsService.Current.InsertedMaterial,
                ApplicationType = applicationType,
                ProjectPath = projectPath,
            });
        }
    }
}
