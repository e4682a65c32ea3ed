namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.FirmwareUpdateSteps
{
    /// <summary>
    /// Printer firmware update step: installing the new firmware, with its progress.
    /// </summary>
    public class InstallingFirmwareProgressModel
    {
    }
}
