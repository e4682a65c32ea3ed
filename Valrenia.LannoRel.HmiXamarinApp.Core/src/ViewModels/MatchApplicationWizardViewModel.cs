namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// The wizard projects that match the inserted material.
    /// </summary>
    public class MatchApplicationWizardViewModel : BaseViewModel
    {
    }
}
