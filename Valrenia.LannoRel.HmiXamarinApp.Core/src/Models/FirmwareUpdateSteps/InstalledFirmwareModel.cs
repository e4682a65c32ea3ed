using MvvmCross.Commands;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.FirmwareUpdateSteps
{
    /// <summary>
    /// Printer firmware update step: the firmware installed on the printer, and the look for a newer
    /// one.
    /// </summary>
    public class InstalledFirmwareModel
    {
        public InstalledFirmwareModel(string printerName, string version, IMvxCommand checkCommand)
        {
            PrinterName = printerName;
            Version = version;
            CheckCommand = checkCommand;
        }

        public string PrinterName { get; }

        public string Version { get; }

        public IMvxCommand CheckCommand { get; }
    }
}
