/*
 * Asynchronously saves, restores and deletes a print job and its completion state, both keyed by
 * PrintJobID.
 */
using Valrenia.POVX.Printers.Print;
using System.Threading.Tasks;

namespace Valrenia.POVX.Printers.Storage
{
	public interface IPrintJobPersister
	{
		Task PersistPrintJobAsync(PrintJobID id, IPrintJob printJob);
		Task PersistPrintStateAsync(PrintJobID id, PrintCompletion completionState);
		Task<IPrintJob> RestorePrintJobAsync(PrintJobID id);
		Task<PrintCompletion> RestorePrintStateAsync(PrintJobID id);
		Task DeletePrintJob(PrintJobID id);
	}
}
