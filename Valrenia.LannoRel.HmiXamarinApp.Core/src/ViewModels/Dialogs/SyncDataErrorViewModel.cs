namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs
{
    /// <summary>
    /// A data synchronisation has failed.
    /// </summary>
    public class SyncDataErrorViewModel : BaseViewModel
    {
    }
}
