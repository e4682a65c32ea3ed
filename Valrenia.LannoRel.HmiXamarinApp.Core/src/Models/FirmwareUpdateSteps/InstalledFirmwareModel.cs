namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.FirmwareUpdateSteps
{
    /// <summary>
    /// Printer firmware update step: the firmware installed on the printer.
    /// </summary>
    public class InstalledFirmwareModel
    {
    }
}
