namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.PrinterUpdate
{
    /// <summary>
    /// The firmware update of the current printer, step by step.
    /// </summary>
    public class PrinterFirmwareUpdateViewModel : BaseViewModel
    {
    }
}
