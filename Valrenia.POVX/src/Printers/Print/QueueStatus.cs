/*
 * Snapshot of the print queue as a list of job statuses plus the last print job; ToString prints
 * the last job first, then the queued statuses joined with "; ".
 */
using System.Collections.Generic;

namespace Valrenia.POVX.Printers.Print
{
    public class QueueStatus
    {
        public IReadOnlyList<PrintJobStatus> Queue { get; }

        public PrintJobStatus LastPrintJob { get; }

        public QueueStatus(IReadOnlyList<PrintJobStatus> queue, PrintJobStatus lastPrintJob)
        {
            Queue = queue;
            LastPrintJob = lastPrintJob;
        }

        public override string ToString()
        {
            return $"QueueStatus: LastPrintJob=[{LastPrintJob}] Queue=[{string.Join("; ", Queue)}]";
        }
    }
}
