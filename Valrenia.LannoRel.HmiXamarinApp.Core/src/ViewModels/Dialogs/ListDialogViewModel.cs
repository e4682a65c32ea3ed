namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs
{
    /// <summary>
    /// A choice from a list.
    /// </summary>
    public class ListDialogViewModel : BaseViewModel
    {
    }
}
