/*
 * Declares asynchronous printing of bitmap arrays with offsets, margin, split lines, copy count
 * and cut options, plus cancellation, callbacks and access to the print manager.
 */
using System.Threading.Tasks;

namespace Valrenia.POVX.Printers.Print
{
    public interface IPov2Print
    {
        IPrinterCallback PrinterCallback { get; set; }
        IManualCutCallback ManualCutCallback { get; set; }

        /// <summary>
        /// forceDieCut is bool?, so callers may pass null as a third state.
        /// </summary>
        Task Print(AbstractBitmap[] bitmaps, int XOffset, int YOffset, float margin, SplitLineEnum splitLineSub, int copy, SplitLineEnum splitLine, bool cutBefore, bool copyCut, bool middleCut, bool lastCut, bool? forceDieCut, bool ignoreMaterialLeft);
        /// <summary>
        /// Adds a material id string to the overload above.
        /// </summary>
        Task Print(AbstractBitmap[] bitmaps, int XOffset, int YOffset, float margin, SplitLineEnum splitLineSub, int copy, SplitLineEnum splitLine, bool cutBefore, bool copyCut, bool middleCut, bool lastCut, bool? forceDieCut, bool ignoreMaterialLeft, string materialIdFromJson);
        void CancelPrinting();
        IPrintManager GetPrintManager();
    }
}
