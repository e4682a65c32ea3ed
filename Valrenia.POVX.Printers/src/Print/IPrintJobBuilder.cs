using System;
using Valrenia.POVX.Printers.Data;

namespace Valrenia.POVX.Printers.Print
{
	public interface IPrintJobBuilder
	{
		/// <summary>
		/// Total number of pages, including pages currently added and pages to be added.
		/// </summary>
		int TotalPagesCount { get; }

		/// <summary>
		/// Number of pages is currently added to print job.
		/// </summary>
		int AddedPagesCount { get; }

		/// <summary>
		/// Number of pages is already processed and ready for printing
		/// </summary>
		int ProcessedPagesCount { get; }

		/// <summary>
		/// Add raster page to print job to be processed (transformed) before print.
		/// </summary>
		/// <param name="pageIndex">Page index returned by <see cref="IPrinter.GetNextPageIndex"/></param>
		/// <param name="source">Raster image source</param>
		/// <param name="autoDispose">If true - <paramref name="source"/> will be automatically destroyed after print job disposal. 
		/// (if false - source should be destroyed manually) </param>
		/// <param name="metadata">Custom object with print job context (available via <see cref="ProgressStateMonitor"/> when passed to <see cref="IPrinter.PrintAsync"/>)</param>
		/// <exception cref="InvalidOperationException">
		/// If <paramref name="source"/> is another instance of <see cref="IRasterImageSource"/>
		/// </exception>
		/// <exception cref="ArgumentException">If <paramref name="pageIndex"/> is not valid (page with other index is already added)</exception>
		/// <exception cref="OutOfMemoryException">
		/// If jobBuilder has no enough memory for processed bitmaps of added pages. 
		/// See implementation details for memory management algorithm.
		/// </exception>
		PageAddResult AddRasterPage(int pageIndex, IRasterImageSource source, bool autoDispose = true, string metadata = null);

		/// <summary>
		/// Check if all required pages were added. 
		/// (if total=added and there is no failed pages)
		/// </summary>
		/// <returns></returns>
		bool AllPagesAdded();

		/// <summary>
		/// True once every added page has been processed and is ready to print.
		/// </summary>
		bool AllPagesProcessed();

		/// <summary>
		/// Stops processing pages that were added but are not yet processed.
		/// </summary>
		void CancelPreprocessing();
	}
}
