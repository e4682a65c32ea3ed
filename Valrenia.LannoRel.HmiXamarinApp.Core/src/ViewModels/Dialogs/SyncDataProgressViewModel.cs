namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs
{
    /// <summary>
    /// The progress of a data synchronisation.
    /// </summary>
    public class SyncDataProgressViewModel : BaseViewModel
    {
    }
}
