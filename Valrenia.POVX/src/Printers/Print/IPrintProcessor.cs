using System.Threading.Tasks;

namespace Valrenia.POVX.Printers.Print
{
    /// <summary>
    /// A print processor processes print jobs
    /// </summary>
    public interface IPrintProcessor
    {
        /// <summary>
        /// Processes a print job.
        /// </summary>
        /// <param name="completion">The completion object, describing the print job.</param>
        /// <returns>
        /// The task that handles the process. It will return when the print job either
        /// finished, aborted or cancelled. If it returns due to a cancellation, no exception
        /// is thrown.
        /// </returns>
        /// <exception cref="PrintProcessingException">Thrown when the printer device reached an error state.</exception>
        Task Process(PrintCompletion completion);
    }
}
