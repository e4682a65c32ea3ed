namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// A list of information entries.
    /// </summary>
    public class InformationListViewModel : BaseViewModel
    {
    }
}
