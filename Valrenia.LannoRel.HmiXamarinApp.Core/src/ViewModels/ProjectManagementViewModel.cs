using MvvmCross.Commands;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// The project management screen: one tab per list of projects, and an edit mode for the
    /// projects list.
    /// </summary>
    public class ProjectManagementViewModel : BaseViewModel
    {
        private ProjectManagmentTypeEnum[] managmentTypes = { ProjectManagmentTypeEnum.PROJECTS };
        private ProjectManagmentTypeEnum selectedManagmentType = ProjectManagmentTypeEnum.PROJECTS;
        private string material;
        private bool editMode;

        public ProjectManagementViewModel()
        {
            EditModeCommand = new MvxCommand(() => EditMode = !EditMode);
        }

        /// <summary>
        /// The lists shown, in tab order.
        /// </summary>
        public ProjectManagmentTypeEnum[] ManagmentTypes
        {
            get => managmentTypes;
            set => SetProperty(ref managmentTypes, value);
        }

        public ProjectManagmentTypeEnum SelectedManagmentType
        {
            get => selectedManagmentType;
            set => SetProperty(ref selectedManagmentType, value);
        }

        /// <summary>
        /// Article of the material inserted in the printer, which the matching lists use.
        /// </summary>
        public string Material
        {
            get => material;
            set => SetProperty(ref material, value);
        }

        public bool EditMode
        {
            get => editMode;
            set => SetProperty(ref editMode, value);
        }

        /// <summary>
        /// Switches the edit mode on or off.
        /// </summary>
        public IMvxCommand EditModeCommand { get; }
    }
}
