namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.FirmwareUpdateSteps
{
    /// <summary>
    /// Printer firmware update step: a message to the user, with its icon.
    /// </summary>
    public class AlertView
    {
    }
}
