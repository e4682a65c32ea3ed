/*
 * Maps each printing error to the drawable shown with it. Invalid file, printer not found, no
 * valid connection and no power supply get the error icon. Missing license, unfulfilled
 * permissions, failed preparation, needed internet, the confirmation timeout and an interrupted
 * print get the warning icon. Any other value falls to the discard and gets the error icon.
 */
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Extensions.Enums
{
    public static class PrintingErrorExtensions
    {
        /// <summary>
        /// The drawable resource ids of the error and warning icons.
        /// </summary>
        private const int ErrorImageId = Resource.Drawable.ic_printing_error;
        private const int WarningImageId = Resource.Drawable.ic_printing_warning;

        /// <summary>
        /// Unlisted and future error values fall back to the error icon.
        /// </summary>
        public static int ToImageId(this EPrintingError error) => error switch
        {
            EPrintingError.InvalidMatfile => ErrorImageId,
            EPrintingError.PrinterNotFound => ErrorImageId,
            EPrintingError.NoOrInvalidLicense => WarningImageId,
            EPrintingError.NotAllPermissionsFullFilled => WarningImageId,
            EPrintingError.PreparationFailed => WarningImageId,
            EPrintingError.NoValidConnectionFound => ErrorImageId,
            EPrintingError.NoPowerSupply => ErrorImageId,
            EPrintingError.InternetConnectionIsNeeded => WarningImageId,
            EPrintingError.TimeoutForWaitingPrintingConfirmationIsExceeded => WarningImageId,
            EPrintingError.PrintingInterrupted => WarningImageId,
            _ => ErrorImageId,
        };
    }
}
