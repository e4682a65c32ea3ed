namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Editor
{
    /// <summary>
    /// Saving the edited project in a folder of the projects folder.
    /// </summary>
    public class SaveProjectViewModel : BaseViewModel
    {
    }
}
