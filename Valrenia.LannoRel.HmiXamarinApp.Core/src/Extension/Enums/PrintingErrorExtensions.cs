using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Extension.Enums
{
    public static class PrintingErrorExtensions
    {
        /// <summary>
        /// Buttons of the printing dialog for the error: two (try again, cancel) where trying the
        /// print again can succeed once the printer or the connection is back, one (OK) otherwise.
        /// </summary>
        public static int ToDialogButtonsCount(this EPrintingError error) => error switch
        {
            EPrintingError.PrinterNotFound => 2,
            EPrintingError.NoValidConnectionFound => 2,
            EPrintingError.NoPowerSupply => 2,
            EPrintingError.InternetConnectionIsNeeded => 2,
            EPrintingError.TimeoutForWaitingPrintingConfirmationIsExceeded => 2,
            EPrintingError.PrintingInterrupted => 2,
            _ => 1,
        };
    }
}
