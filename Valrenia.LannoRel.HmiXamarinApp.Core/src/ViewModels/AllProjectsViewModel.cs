using System.Collections.ObjectModel;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// All projects of the projects folder.
    /// </summary>
    public class AllProjectsViewModel : BaseViewModel
    {
        private ObservableCollection<ProjectCell> projectList = new ObservableCollection<ProjectCell>();

        public ObservableCollection<ProjectCell> ProjectList
        {
            get => projectList;
            set => SetProperty(ref projectList, value);
        }
    }
}
