/*
 * Each value's name keys its message in the PrintingErrors texts and is itself shown when no text
 * exists, so renaming a value loses its message.
 */
namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess
{
    /// <summary>
    /// Why a print was interrupted.
    /// </summary>
    public enum EPrintingError
    {
        SystemError,
        InvalidMatfile,
        PrinterNotFound,
        NoOrInvalidLicense,
        NotAllPermissionsFullFilled,
        PreparationFailed,
        NoValidConnectionFound,
        NoPowerSupply,
        InternetConnectionIsNeeded,
        TimeoutForWaitingPrintingConfirmationIsExceeded,
        PrintingInterrupted,
    }
}
