namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess
{
    /// <summary>
    /// Colours of the printing dialog's single button.
    /// </summary>
    public enum EPrintingProcessDialogSingleButtonStyle
    {
        Blue,
        White,
    }
}
