/*
 * Print dialog states; Completed or Interrupted end a print, closing sets Closed.
 */
namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess
{
    public enum EPrintingDialogStatus
    {
        Preparing,
        Printing,
        Interrupted,
        Completed,
        Closed,
    }
}
