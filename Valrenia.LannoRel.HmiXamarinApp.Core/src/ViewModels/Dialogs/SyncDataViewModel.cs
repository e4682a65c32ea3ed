namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs
{
    /// <summary>
    /// The offer of a newer data version.
    /// </summary>
    public class SyncDataViewModel : BaseViewModel
    {
    }
}
