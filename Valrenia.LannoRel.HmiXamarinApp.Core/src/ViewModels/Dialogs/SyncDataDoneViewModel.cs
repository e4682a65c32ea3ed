namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs
{
    /// <summary>
    /// A data synchronisation has completed.
    /// </summary>
    public class SyncDataDoneViewModel : BaseViewModel
    {
    }
}
