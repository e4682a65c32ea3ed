namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.FirmwareUpdateSteps
{
    /// <summary>
    /// Printer firmware update step: looking for a newer firmware.
    /// </summary>
    public class CheckingUpdateModel
    {
        public CheckingUpdateModel(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
