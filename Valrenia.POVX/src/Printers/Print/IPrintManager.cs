using System;
using Valrenia.POVX.Printers.Data;

namespace Valrenia.POVX.Printers.Print
{
    /// <summary>
    /// Job queue. Jobs are created with InitPrintJob before pages are added to them by id. With
    /// skipDuplicates set, an id that is already used is not queued a second time. CancelJob can
    /// stop a job that is in progress and remove it from the queue. GetQueueStatus by default also
    /// lists jobs that are partial or not yet queued.
    /// </summary>
    public interface IPrintManager : IBasicPrintControls
    {
        /// <summary>
        /// Triggered when the queue status changes.
        /// </summary>
        event EventHandler<QueueStatusArgs> QueueStatusChanged;

        /// <summary>
        /// Adds an empty print job to the <see cref="IPrintQueue"/>.
        /// </summary>
        /// <param name="id">The print job ID.</param>
        void AddEmptyJob(PrintJobID id);

        /// <summary>
        /// Creates a manageable print job or adds a job to the queue.
        /// </summary>
        /// <param name="id">The print job ID.</param>
        /// <param name="config">The print job config.</param>
        /// <param name="skipDuplicates">If true(default = true), skip duplicate jobs (use same id)</param>
        /// <param name="processImmediately">If true(default = true), process print job immediately.</param>
        /// <param name="autoQueue">If true(default = true), queue print job automatically.</param>
        void InitPrintJob(PrintJobID id, PrintConfig config, bool skipDuplicates = true, bool processImmediately = true, bool autoQueue = true);

        /// <summary>
        /// Adds a raster image to a print job.
        /// </summary>
        /// <param name="id">The print job ID.</param>
        /// <param name="image">The image to be added.</param>
        void AddRasterPage(PrintJobID id, int index, IRasterImageSource image, bool autoDispose = true, string metadata = null);

        /// <summary>
        /// Returns the status of the print queue.
        /// </summary>
        /// <param name="showPartialJobs">If true(default = true), shows uncompleted and unqueued jobs</param>
        QueueStatus GetQueueStatus(bool showPartialJobs = true);

        /// <summary>
        /// Returns the status of a print job.
        /// </summary>
        /// <param name="id">The print job ID.</param>
        PrintJobStatus GetJobStatus(PrintJobID id);

        /// <summary>
        /// Resumes the first print job in the queue.
        /// </summary>
        /// <param name="resetProgress">Resets the printer, if possible.</param>
        void ResumeFirstPrintJob(bool resetProgress = false);

        /// <summary>
        /// Cancels the specified print job.
        /// </summary>
        /// <param name="id">The print job ID.</param>
        void CancelJob(PrintJobID id, bool inProgress = true, bool removeFromQueue = true);
    }
}
