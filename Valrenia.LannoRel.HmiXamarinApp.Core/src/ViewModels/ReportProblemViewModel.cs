namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// A problem report to the support.
    /// </summary>
    public class ReportProblemViewModel : BaseViewModel
    {
    }
}
