namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs
{
    /// <summary>
    /// A text typed by the user.
    /// </summary>
    public class InputTextDialogViewModel : BaseViewModel
    {
    }
}
