namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels
{
    /// <summary>
    /// The lists of projects that the project management screen can show.
    /// </summary>
    public enum ProjectManagmentTypeEnum
    {
        PROJECTS,
        INSERTED_MATERIALS,
        WIZARD,
        WIZARD_INSERTED_MATERIALS,
    }
}
