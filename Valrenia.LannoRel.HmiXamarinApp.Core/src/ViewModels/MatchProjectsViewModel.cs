using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// A tab of the projects that match the inserted material. The project management screen keeps
    /// its tabs loaded, so the list is read when the tab shows and, while it shows, again after each
    /// change of the projects (another tab's rename, delete or new folder, a save).
    /// </summary>
    public abstract class MatchProjectsViewModel : BaseViewModel
    {
        private ObservableCollection<ProjectCell> projectList = new ObservableCollection<ProjectCell>();

        public ObservableCollection<ProjectCell> ProjectList
        {
            get => projectList;
            private set => SetProperty(ref projectList, value);
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            Load(this, EventArgs.Empty);
            ProjectsService.Current.Changed += Load;
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            ProjectsService.Current.Changed -= Load;
        }

        protected abstract IEnumerable<ProjectCell> ReadProjects();

        private void Load(object sender, EventArgs e)
        {
            ProjectList = new ObservableCollection<ProjectCell>(ReadProjects());
        }
    }
}
