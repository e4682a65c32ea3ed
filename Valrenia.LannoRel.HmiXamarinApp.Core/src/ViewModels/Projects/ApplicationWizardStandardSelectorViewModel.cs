namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Projects
{
    /// <summary>
    /// The choice of the standard that the application wizard follows.
    /// </summary>
    public class ApplicationWizardStandardSelectorViewModel : BaseViewModel
    {
    }
}
