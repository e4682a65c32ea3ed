/*
 * Exposes the printer, plus repeat and clear of the last print job.
 */
namespace Valrenia.POVX.Printers.Print
{
    public interface IBasicPrintControls
    {
        IPrinter GetPrinter();

        void RepeatLastPrintJob();

        void ClearLastPrintJob();
    }
}
