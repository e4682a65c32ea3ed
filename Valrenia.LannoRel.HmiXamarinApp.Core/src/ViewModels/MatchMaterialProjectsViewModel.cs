namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// The projects that match the inserted material.
    /// </summary>
    public class MatchMaterialProjectsViewModel : BaseViewModel
    {
    }
}
