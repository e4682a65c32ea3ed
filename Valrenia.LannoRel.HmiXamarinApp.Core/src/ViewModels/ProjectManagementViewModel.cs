using System;
using System.Linq;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// The project management screen: one tab per list of projects, and an edit mode for the
    /// projects list. The request's bundle may name the inserted material ("material"), the lists
    /// ("types", comma-separated ProjectManagmentTypeEnum names) and the one shown first
    /// ("selected"). Without types it shows all projects, and with a material also the projects and
    /// the wizard projects for it.
    /// </summary>
    public class ProjectManagementViewModel : BaseViewModel
    {
        public const string MaterialKey = "material";
        public const string TypesKey = "types";
        public const string SelectedKey = "selected";

        private ProjectManagmentTypeEnum[] managmentTypes = { ProjectManagmentTypeEnum.PROJECTS };
        private ProjectManagmentTypeEnum selectedManagmentType = ProjectManagmentTypeEnum.PROJECTS;
        private string material;

        public ProjectManagementViewModel()
        {
            EditModeCommand = new MvxCommand(() => EditMode = !EditMode);
            ProjectsService.Current.EditMode = false;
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
            set
            {
                ProjectsService.Current.InsertedMaterial = value;
                SetProperty(ref material, value);
            }
        }

        /// <summary>
        /// In edit mode a tapped project offers its actions (open, rename, delete) instead of
        /// opening.
        /// </summary>
        public bool EditMode
        {
            get => ProjectsService.Current.EditMode;
            set
            {
                if (ProjectsService.Current.EditMode != value)
                {
                    ProjectsService.Current.EditMode = value;
                    RaisePropertyChanged();
                    RaisePropertyChanged(nameof(EditModeText));
                }
            }
        }

        public string EditModeText => TextSource.GetText(EditMode ? "EditDone" : "Edit");

        /// <summary>
        /// Switches the edit mode on or off.
        /// </summary>
        public IMvxCommand EditModeCommand { get; }

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            var data = parameters?.Data;
            if (data == null)
            {
                return;
            }

            Material = data.TryGetValue(MaterialKey, out var article) && !string.IsNullOrWhiteSpace(article) ? article.Trim() : null;
            if (data.TryGetValue(TypesKey, out var types) && !string.IsNullOrWhiteSpace(types))
            {
                ManagmentTypes = types.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Select(type => Enum.Parse<ProjectManagmentTypeEnum>(type, true))
                    .ToArray();
            }
            else if (Material != null)
            {
                ManagmentTypes = new[]
                {
                    ProjectManagmentTypeEnum.PROJECTS,
                    ProjectManagmentTypeEnum.INSERTED_MATERIALS,
                    ProjectManagmentTypeEnum.WIZARD_INSERTED_MATERIALS,
                };
            }

            SelectedManagmentType = data.TryGetValue(SelectedKey, out var selected) && !string.IsNullOrWhiteSpace(selected)
                ? Enum.Parse<ProjectManagmentTypeEnum>(selected.Trim(), true)
                : ManagmentTypes.FirstOrDefault();
        }
    }
}
