using System;
using System.Threading;

namespace Valrenia.POVX.Printers.Print
{
    /// <summary>
    /// Mutable job state shared between queue and processor. Cancel a job through its
    /// CancelTokenSource. BlockedBy holds the exception that blocks the job.
    /// </summary>
    public interface IPrintJob
    {
        /// <summary>
        /// Print job ID.
        /// </summary>
        PrintJobID Id { get; }
        /// <summary>
        /// Print job content.
        /// </summary>
        IPrintJobContent Content { get; }
        /// <summary>
        /// Token source of the print job, for cancellation place for the print job.
        /// </summary>
        CancellationTokenSource CancelTokenSource { get; }
        /// <summary>
        /// Indicator for a job start.
        /// </summary>
        bool IsStarted { get; set; }
        /// <summary>
        /// Indicator for print job's pause status.
        /// </summary>
        bool IsPaused { get; set; }
        /// <summary>
        /// Indicator for print job's blocked status.
        /// </summary>
        Exception BlockedBy { get; set; }
        /// <summary>
        /// Print completion implementatation.
        /// </summary>
        PrintCompletion PrintCompletion { get; set; }
    }
}
