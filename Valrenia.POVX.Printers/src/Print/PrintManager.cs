/*
 * Queues print jobs and runs one background print task at a time. A job id may be reserved empty
 * and then given a builder that collects raster pages; once the last page is processed and
 * auto-queue is set, the built job takes the builder's place in the queue. RunPrintTask hands the
 * first job to a processor when the connection can send data. It runs again when the connection
 * becomes ready, a job is built, resumed, repeated or canceled, or a task ends. Completed jobs
 * leave the queue and are kept for repeating, and a task fault pauses and blocks the first job.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Connection;
using Valrenia.POVX.Printers.Data;
using Valrenia.POVX.Printers.Print.Errors;

namespace Valrenia.POVX.Printers.Print
{


    public class PrintManager : IPrintManager, IBasicPrintControls
    {

        public IPrinter GetPrinter() => printer; 

        /// <summary>
        /// Guards printTask; when both locks are held, this one is taken first and _queueLock
        /// second, and status events are raised only after _queueLock is released.
        /// </summary>
        private readonly object _taskLock = new object();
        private readonly object _queueLock = new object();
        private readonly IConnectionManager connectionManager;
        private readonly IConnectionToken connectionToken;
        private readonly IPrintProcessorFactory processorFactory;
        private readonly IPrinter printer;
        /// <summary>
        /// PrintQueue has no locking of its own; every access in this class happens under
        /// _queueLock.
        /// </summary>
        private readonly PrintQueue queue;
        /// <summary>
        /// A non-null task here that is not canceled blocks starting another, even after it faults
        /// or finishes, until OnPrintTaskFinished sets it back to null.
        /// </summary>
        private Task printTask;



        public event EventHandler<QueueStatusArgs> QueueStatusChanged;



        public PrintManager(IPrinter printer, IConnectionManager cm, IPrintProcessorFactory processorFactory)
        {
            this.printer = printer;
            connectionManager = cm;
            this.processorFactory = processorFactory;

            queue = new PrintQueue();
            connectionToken = new GuidConnectionToken(this);


            // Printing is restarted only when the connection is up and can send data; any other
            // state change is only logged.
            cm.ChangedConnectionState += delegate (object sender, ChangedConnectionStateEventArgs args)
            {
                PLog.VTM($"ChangedConnectionState: {args.IsConnected} && {args.CanSendData})");
                if (args.IsConnected && args.CanSendData)
                {
                    OnConnected();
                }
            };
        }


        /// <summary>
        /// A duplicate id is ignored, and because status then stays null, no status event is
        /// raised.
        /// </summary>
        public void AddEmptyJob(PrintJobID id)
        {
            QueueStatus status = null;
            lock (_queueLock)
            {
                var added = queue.AddId(id);
                if (added)
                {
                    PLog.VTM($"Added new empty printJob [{id}]");
                    status = queue.GetStatus();
                }
            }
            OnQueueStatusChanged(status);
        }


        /// <summary>
        /// The builder is appended, or it takes over an empty slot at that slot's position. The
        /// builder is created inside the queue, so it shares the CancellationTokenSource stored
        /// with the queue item. With skipDuplicates false, a non-empty duplicate makes
        /// PrintQueue.AddBuilder throw ArgumentException.
        /// </summary>
        public void InitPrintJob(PrintJobID id, PrintConfig config, bool skipDuplicates = true, bool processImmediately = true, bool autoQueue = true)
        {
            QueueStatus status = null;

            lock (_queueLock)
            {
                var added = queue.AddBuilder(id, (cts) =>
                {
                    var pjb = new PrintJobBuilder(id, config, cts, processImmediately, autoQueue);
                    pjb.PageProcessed += OnPageProcessed;
                    return pjb;
                },
                    skipDuplicates);

                if (added)
                {
                    PLog.VTM($"Added new printJob [{id}] with config: {config}");
                    status = queue.GetStatus();
                }
            }

            OnQueueStatusChanged(status);
        }


        /// <summary>
        /// RunPrintTask runs even when nothing was resumed, so a runnable first job still starts
        /// and an idle or blocked queue releases the connection.
        /// </summary>
        public void ResumeFirstPrintJob(bool resetProgress = false)
        {
            PLog.VTM($"{nameof(resetProgress)}={resetProgress}");

            QueueStatus status = null;
            lock (_queueLock)
            {
                if (queue.ResumeFirstJob(resetProgress))
                {
                    status = queue.GetStatus();
                }
            }
            if (status != null) OnQueueStatusChanged(status);
            RunPrintTask();
        }



        public void RestartFirstPrintJob()
        {
            PLog.VTM("");
            ResumeFirstPrintJob(true);
        }


        private void OnQueueStatusChanged(QueueStatus status)
        {
            if (status == null) return;
            PLog.VTM($"New status: {status}");
            QueueStatusChanged?.Invoke(this, new QueueStatusArgs(status));
        }


        /// <summary>
        /// Only the page event that brings TotalProcessed up to TotalPages triggers the build, and
        /// only for auto-queued builders. After the await, the rest may run on a pool thread;
        /// OnPrintJobBuilt takes the locks it needs itself.
        /// </summary>
        private async void OnPageProcessed(object sender, PageProcessedEvenArgs e)
        {
            var pjb = sender as PrintJobBuilder;


            PLog.VTM($"PJB[{pjb.Id}]: page {e.PageIndex} processed. Total: {e.TotalProcessed}/{e.TotalPages}");

            if (e.TotalProcessed == e.TotalPages && pjb.AutoQueue)
            {
                PLog.VT($"All pages processed, building print job...");
                var job = await pjb.BuildPrintJobAsync().ConfigureAwait(false);
                
                PLog.VT($"Print job built");
                OnPrintJobBuilt(pjb.Id, job);
            }
        }



        /// <summary>
        /// AddJob replaces the builder in place, so the job keeps its queue position; if the id was
        /// removed in the meantime, AddJob skips it.
        /// </summary>
        private void OnPrintJobBuilt(PrintJobID id, IPrintJob printJob)
        {
            QueueStatus status;
            lock (_queueLock)
            {
                queue.AddJob(id, printJob);
                status = queue.GetStatus();
            }
            OnQueueStatusChanged(status);
            RunPrintTask();
        }



        /// <summary>
        /// The status event and RunPrintTask follow whether the job was removed or kept blocked, so
        /// a following job can start.
        /// </summary>
        public void CancelJob(PrintJobID id, bool inProgress = true, bool removeFromQueue = true)
        {
            QueueStatus status;
            lock (_queueLock)
            {
                queue.CancelJob(id, inProgress, removeFromQueue);
                status = queue.GetStatus();
            }
            OnQueueStatusChanged(status);
            RunPrintTask();
        }






        /// <summary>
        /// If the builder is missing (unknown id, empty slot, or job already built), the page is
        /// dropped and no event is raised. Otherwise the connection may be requested early, so it
        /// is ready when the job is built.
        /// </summary>
        public void AddRasterPage(PrintJobID id, int pageIndex, IRasterImageSource image, bool autoDispose = true, string metadata = null)
        {
            QueueStatus status = null;
            bool preRequest = false;
            lock (_queueLock)
            {
                var builder = queue.GetBuilder(id);
                if (builder == null)
                {
                    PLog.VTM($"Unable to add page {pageIndex} to job {id} - job builder not found.");
                    return;
                }

                var result = builder.AddRasterPage(pageIndex, image, autoDispose, metadata);
                var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

                var eta = result.PagesCompletionEstimationUtc;

                // An estimate of 0 or less means there is none. Otherwise the connection is
                // requested once now is within 3 s of the estimate; e.g. eta = now + 2000 ms gives
                // now > eta - 3000, so preRequest is set.
                if (eta > 0 && now > eta - 3 * 1000)
                {
                    PLog.VTM($"Completion time is within 3sec for job {id}. Pre-requesting connection...");
                    preRequest = true;
                }


                // A status event is raised only once all pages have been added; earlier pages are
                // only logged.
                if (result.AllPagesAdded)
                {
                    preRequest = true;
                    status = queue.GetStatus();
                }
            }

            if (preRequest)
            {
                connectionManager.RequestConnection(connectionToken);
            }

            OnQueueStatusChanged(status);
        }




        public PrintJobStatus GetJobStatus(PrintJobID id)
        {
            lock (_queueLock)
            {
                return queue.GetStatus(id);
            }
        }


        public QueueStatus GetQueueStatus(bool showPartialJobs = true)
        {
            lock (_queueLock)
            {
                return queue.GetStatus();
            }
        }




        private void OnConnected()
        {
            PLog.VTM("");
            RunPrintTask();
        }


        /// <summary>
        /// Puts the last completed job back at the front; RunPrintTask runs only if there was a job
        /// to repeat.
        /// </summary>
        public void RepeatLastPrintJob()
        {

            QueueStatus status = null;
            lock (_queueLock)
            {
                if (queue.RepeatLastCompletedJob())
                {
                    status = queue.GetStatus();
                }
            }

            if (status != null)
            {
                OnQueueStatusChanged(status);
                RunPrintTask();
            }
        }



        public void ClearLastPrintJob()
        {
            QueueStatus status = null;
            lock (_queueLock)
            {
                if (queue.ClearLastCompletedJob())
                {
                    status = queue.GetStatus();
                }
            }

            OnQueueStatusChanged(status);
        }


        /// <summary>
        /// Without a runnable first job, the connection is released. Without a ready connection,
        /// the connection is requested, and the ChangedConnectionState handler calls back here once
        /// the connection is ready.
        /// </summary>
        private void RunPrintTask()
        {
            lock (_taskLock)
            {
                if (printTask != null && !printTask.IsCanceled)
                {
                    PLog.VTM("PrintTask already running: " + printTask.Status.ToString());
                    return;
                }

                // Only the first job is considered. While that item is still a builder or an empty
                // slot, GetFirstJob yields null, so later jobs wait as well.
                var job = GetNextPrintJob() as PrintJob;


                if (job == null || job.IsPaused || job.BlockedBy != null)
                {
                    PLog.VTM("No active PrintJobs, releasing connection");
                    connectionManager.ReleaseConnection(connectionToken);
                    return;
                }


                // The job's stored progress is read under _queueLock and handed to the processor.
                PrintCompletion completion;
                lock (_queueLock)
                {
                    completion = job.PrintCompletion;
                }

                PLog.VTM("PrintJob present, requesting connection");
                connectionManager.RequestConnection(connectionToken);
                if (!connectionManager.IsConnected || !connectionManager.CanSendData)
                {
                    PLog.VTM("Will restart after connection...");
                    return;
                }

                PLog.VTM("Connection available, processing...");

                if (printTask != null && !printTask.IsCanceled)
                {
                    PLog.VTM("PrintTask already running 2: " + printTask.Status.ToString());
                    return;
                }
                // The job's token goes to Task.Run. If it is already canceled, the task ends
                // Canceled without running, and the check above then treats it as not running.
                var token = job.CancelTokenSource.Token;

                var pt = Task.Run(async () =>
                    {
                        try
                        {

                            PLog.VT("PrintTask started for " + job.Id.ToString());
                            var processor = processorFactory.Create(job, OnJobCompletionChanged);
                            await processor.Process(completion);
                        }
                        catch (Exception e)
                        {
                            PLog.VTM($"PrintTask failed for [{job.Id}]: {e}");
                            // The exception is rethrown so the task ends faulted;
                            // OnPrintTaskFinished reads the fault from pt.Exception.
                            throw e;
                        }
                        finally
                        {
                            PLog.VT("PrintTask finished for " + job.Id.ToString());
                        }

                    }, token);


                // Runs after any outcome. OnPrintTaskFinished must take _taskLock, which this
                // method holds until printTask = pt is set, so it compares against the new task.
                pt.ContinueWith(e =>
                {
                    PLog.VT("PrintTask continuation");
                    PLog.VT($"PT.Status={pt?.Status} ?={pt != null}");
                    PLog.VT($"PT.Exception={pt?.Exception}");
                    OnPrintTaskFinished(pt);
                });

                PLog.VTM("Assigning printTask=pt");
                printTask = pt;
            }
        }

        /// <summary>
        /// Called by the processor with new progress. Once the job is completed, it is removed from
        /// the queue and kept as the last completed job for RepeatLastPrintJob.
        /// </summary>
        private void OnJobCompletionChanged(object sender, JobCompletionArgs args)
        {
            QueueStatus status;
            lock (_queueLock)
            {
                var job = args.Job;

                PLog.VTM($"{job.Id}: {job.PrintCompletion}");
                job.PrintCompletion = args.Completion;

                if (args.Completion.IsCompleted)
                {
                    queue.RemoveCompletedJob(job.Id, true);
                }

                status = queue.GetStatus();
            }

            OnQueueStatusChanged(status);
        }


        private IPrintJob GetNextPrintJob()
        {
            lock (_queueLock)
            {
                return queue.GetFirstJob();
            }
        }

        /// <summary>
        /// Handles every end of a print task. A fault is first recorded on the first job. Then, if
        /// pt is still the current task, printTask is cleared and printing restarts, the connection
        /// is requested, or the connection is released. Because the status event is raised in
        /// finally, it also goes out on the early returns.
        /// </summary>
        private void OnPrintTaskFinished(Task pt)
        {
            PLog.VTM("");

            QueueStatus status = null;
            try
            {
                lock (_taskLock)
                {
                    PLog.VT($"pt.Status={pt?.Status} ?={pt == printTask}");
                    PLog.VT($"pt.Exception={pt?.Exception}");

                    // A fault blocks the current first job, unless it is a PrintJobException that
                    // names another job.
                    if (pt?.IsFaulted ?? false)
                    {
                        var ae = pt.Exception;
                        PLog.VTM("FIXME? Consumed task exception");
                        var fault = ae?.InnerException;
                        var pe = fault as PrintJobException;


                        if (fault != null)
                        {
                            lock (_queueLock)
                            {
                                var j = queue.GetFirstJob();
                                // Nothing is blocked when the queue is empty or the fault names
                                // another job, so status stays null.
                                if (j == null || (pe != null && j.Id != pe.JobId))
                                {
                                    PLog.VTM($"FIXME! Received print error not for first job: {j?.Id}!={pe?.JobId}");
                                }
                                else
                                {
                                    PLog.VTM($"Blocking job {j.Id} until retry from user");
                                    // RunPrintTask skips the job until ResumeFirstPrintJob clears
                                    // both flags.
                                    j.IsPaused = true;
                                    j.BlockedBy = fault;
                                    status = queue.GetStatus();
                                }
                            }
                        }
                    }

                    // A task replaced after being canceled ends here without touching the current
                    // task.
                    if (pt != printTask)
                    {
                        PLog.VTM("Finished task is no longer the current printTask");
                        return;
                    }

                    PLog.VTM("Assigning printTask=null");
                    printTask = null;
                    var job = GetNextPrintJob();
                    if (job == null || job.IsPaused || job.BlockedBy != null)
                    {
                        PLog.VTM("No active PrintJobs, releasing connection");
                        connectionManager.ReleaseConnection(connectionToken);
                        return;
                    }

                    if (connectionManager.IsConnected && connectionManager.CanSendData)
                    {
                        PLog.VTM("Restarting printTask..");
                        // This call is made while holding _taskLock; Monitor locks are reentrant,
                        // and printTask is now null, so the start check passes.
                        RunPrintTask();
                    }
                    else
                    {
                        PLog.VTM("Requesting connection...");
                        connectionManager.RequestConnection(connectionToken);
                    }
                }

            }
            finally
            {
                if (status != null) OnQueueStatusChanged(status);
            }

        }
    }




    /// <summary>
    /// Ordered job queue: order holds the id sequence and itemsById holds each id's item, which is
    /// an empty slot, a builder or a built job. It also keeps the last completed job for repeating.
    /// </summary>
    public class PrintQueue
    {
        private readonly IDictionary<PrintJobID, QueueItem> itemsById = new Dictionary<PrintJobID, QueueItem>();
        private readonly LinkedList<PrintJobID> order = new LinkedList<PrintJobID>();
        private IPrintJob lastCompletedJob;

        public PrintQueue()
        {
        }

        /// <summary>
        /// Returns false and leaves the queue unchanged if the id is already present.
        /// </summary>
        public bool AddId(PrintJobID id)
        {
            if (itemsById.ContainsKey(id))
            {
                PLog.VTM($"Will not add duplicate print job id {id} to queue: {GetStatus()}");
                return false;
            }

            order.AddLast(id);
            itemsById.Add(id, new QueueItem(id));

            return true;
        }


        /// <summary>
        /// A new id is appended, while an existing empty slot is replaced in its position. The
        /// fresh CancellationTokenSource is given to both the builder and the queue item.
        /// </summary>
        public bool AddBuilder(PrintJobID id, Func<CancellationTokenSource, IPrintJobBuilder> builderFunc, bool skipDuplicates)
        {
            itemsById.TryGetValue(id, out var item);
            if (item == null)
            {
                order.AddLast(id);
            }
            else
            {
                if (!item.IsEmpty())
                {
                    if (skipDuplicates)
                        return false;

                    throw new ArgumentException("Trying to add duplicate print job id to queue");
                }

                PLog.VTM($"Replacing empty job {id} with configured job builder");
            }

            var cts = new CancellationTokenSource();
            itemsById[id] = new QueueItem(id, builderFunc.Invoke(cts), cts);
            return true;

        }


        public IPrintJobBuilder GetBuilder(PrintJobID id)
        {
            return itemsById.TryGetValue(id, out var item) ? item.builder : null;
        }


        /// <summary>
        /// Without repeatedJob, this only replaces an existing item in place and skips unknown ids.
        /// With repeatedJob, the id goes to the front of the order. The item's token is the job's
        /// own CancelTokenSource.
        /// </summary>
        public void AddJob(PrintJobID id, IPrintJob printJob, bool repeatedJob = false)
        {
            if (repeatedJob)
            {
                order.AddFirst(id);
            }
            else if (!itemsById.ContainsKey(id))
            {
                PLog.VTM($"Unable to find PrintJobBuilder [{id}] to replace with PrintJob, skipping");
                return;
            }

            itemsById[id] = new QueueItem(id, printJob, printJob.CancelTokenSource);
        }

        public bool CancelJob(PrintJobID id, bool inProgress, bool removeFromQueue)
        {
            PLog.VTM($"id={id}, inProgress={inProgress}");

            if (!itemsById.TryGetValue(id, out var item))
            {
                PLog.VTM($"No item {id} in queue");
                return false;
            }

            // The job is null while the item is a builder or an empty slot, so a kept item of that
            // kind is not marked as canceled.
            var job = item.printJob;

            if (inProgress)
            {
                try
                {
                    // Cancel throws AggregateException when registered callbacks throw; those
                    // exceptions are only logged, and the job is still treated as cancelled.
                    item.tokenSource.Cancel();
                }
                catch (AggregateException ae)
                {
                    PLog.VTM("Some of the cancelled tasks thrown exceptions " + ae.Message);
                    foreach (var e in ae.InnerExceptions)
                    {
                        PLog.VM("Exception in task: " + e.Message);
                    }
                }
            }


            // A kept job is paused and blocked by a PrintJobCanceledException, so GetJobStatus
            // reports an error state and RunPrintTask skips it.
            if (!removeFromQueue)
            {
                if (job != null)
                {
                    job.IsPaused = true;
                    job.BlockedBy = new PrintJobCanceledException(id, "Print job was cancelled");
                }
            }
            else if (!order.Remove(id))
            {
                return false;
            }
            else
            {
                itemsById.Remove(id);

            }

            return true;

        }

        /// <summary>
        /// With saveAsLastJob, an item without a built job sets lastCompletedJob to null, while a
        /// missing id leaves it unchanged.
        /// </summary>
        public void RemoveCompletedJob(PrintJobID id, bool saveAsLastJob)
        {
            PLog.VTM(id.ToString());
            order.Remove(id);
            if (saveAsLastJob && itemsById.TryGetValue(id, out var item))
            {
                lastCompletedJob = item.printJob;
            }

            itemsById.Remove(id);
        }


        /// <summary>
        /// Returns true if the first job was changed. A canceled token cannot be reused, so a
        /// canceled job is replaced by a new PrintJob with the same content and a fresh token,
        /// carrying over progress unless resetProgress is set. A paused or blocked job just has
        /// both flags cleared, and its progress is reset to CompletionFromInt(0) if asked.
        /// </summary>
        public bool ResumeFirstJob(bool resetProgress)
        {
            PLog.VTM($"resetProgress={resetProgress}");
            var job = GetFirstJob();
            if (job != null)
            {
                if (job.CancelTokenSource.IsCancellationRequested)
                {
                    PLog.VTM($"Job {job.Id} was canceled before, recreating queue item...");
                    var cts = new CancellationTokenSource();
                    var newJob = new PrintJob((PrintJobContent)job.Content, cts);
                    itemsById[job.Id] = new QueueItem(job.Id, newJob, cts);
                    if (!resetProgress)
                    {
                        newJob.PrintCompletion = job.PrintCompletion;
                    }

                    return true;
                }

                if (job.IsPaused || job.BlockedBy != null)
                {
                    job.IsPaused = false;
                    job.BlockedBy = null;
                    if (resetProgress)
                    {
                        job.PrintCompletion = job.Content.Config.CompletionFromInt(0);
                    }

                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Yields null while the first item is empty or still a builder, even if later items are
        /// built jobs.
        /// </summary>
        public IPrintJob GetFirstJob()
        {
            if (order.Count == 0) return null;
            return itemsById[order.First.Value].printJob;
        }


        public bool ClearLastCompletedJob()
        {
            if (lastCompletedJob == null) return false;

            lastCompletedJob = null;
            return true;
        }

        /// <summary>
        /// The saved job is cleared, so it can be repeated at most once until another job
        /// completes.
        /// </summary>
        public bool RepeatLastCompletedJob()
        {
            if (lastCompletedJob == null) return false;

            var newJob = new PrintJob(
                (PrintJobContent)lastCompletedJob.Content,
                new CancellationTokenSource()
            );

            lastCompletedJob = null;

            AddJob(newJob.Id, newJob, true);
            return true;
        }


        /// <summary>
        /// Moves id to the front when idToMoveAfter is null, otherwise directly after that id.
        /// Returns false if either id is missing, and the anchor is looked up before id is removed.
        /// </summary>
        public bool MoveJob(PrintJobID id, PrintJobID? idToMoveAfter = null)
        {
            LinkedListNode<PrintJobID> curItem = null;


            if (idToMoveAfter != null)
            {
                curItem = order.Find((PrintJobID)idToMoveAfter);
                if (curItem == null)
                {
                    PLog.VM("Unable to find PrintJob to move after: " + idToMoveAfter);
                    return false;
                }
            }

            if (!order.Remove(id))
            {
                PLog.VM("Unable to find PrintJob to move: " + id);
                return false;
            }

            return curItem == null ? order.AddFirst(id) != null : order.AddAfter(curItem, id) != null;
        }



        /// <summary>
        /// The last completed job's status is null when there is none.
        /// </summary>
        public QueueStatus GetStatus()
        {
            var jobs = new List<PrintJobStatus>();
            foreach (var id in order)
            {
                jobs.Add(GetStatus(id));
            }

            return new QueueStatus(jobs.AsReadOnly(), GetJobStatus(lastCompletedJob));
        }

        public PrintJobStatus GetStatus(PrintJobID id)
        {
            return itemsById.TryGetValue(id, out var item) ? GetItemStatus(item) : null;
        }


        /// <summary>
        /// For builder items: when all pages are processed, the status is SENDING_WAITING with
        /// processed equal to total; when all pages are added, it is PROCESSING with the processed
        /// count; otherwise it is WAITING_PAGES with the added count. Built jobs are reported by
        /// GetJobStatus, and empty slots report EMPTY with -1 counts.
        /// </summary>
        static PrintJobStatus GetItemStatus(QueueItem item)
        {
            if (item == null) return null;

            int pagesProcessed, pagesTotal;
            pagesProcessed = pagesTotal = -1;
            PrintJobState state;
            PrintErrorState error = null;
            PrintCompletion completion = null;



            if (item.builder is IPrintJobBuilder b)
            {
                pagesTotal = b.TotalPagesCount;
                if (b.AllPagesProcessed())
                {
                    pagesProcessed = pagesTotal;
                    state = PrintJobState.SENDING_WAITING;
                }
                else if (b.AllPagesAdded())
                {
                    pagesProcessed = b.ProcessedPagesCount;
                    state = PrintJobState.PROCESSING;
                }
                else
                {
                    pagesProcessed = b.AddedPagesCount;
                    state = PrintJobState.WAITING_PAGES;

                }
                return new PrintJobStatus(item.id, state, error, completion, pagesProcessed, pagesTotal);
            }

            if (item.printJob is IPrintJob job)
            {
                return GetJobStatus(job);
            }



            return new PrintJobStatus(item.id, PrintJobState.EMPTY, null, null, -1, -1);
        }


        /// <summary>
        /// Page counts stay -1 unless the job is sending. A completed job reports COMPLETED with no
        /// completion and ignores any error. Otherwise the state is SENDING once the job has
        /// started or any element is done, else WAITING_SPOOL. A block overrides either state:
        /// ERROR_CANCELED for error id "PrintCanceled", otherwise ERROR.
        /// </summary>
        static PrintJobStatus GetJobStatus(IPrintJob job)
        {
            if (job == null) return null;


            int pagesProcessed, pagesTotal;
            pagesProcessed = pagesTotal = -1;
            PrintJobState state;
            PrintErrorState error = null;
            PrintCompletion completion = null;



            if (job.BlockedBy != null)
            {
                string errId = job.BlockedBy is PrintJobException jbe ? jbe.ErrorId : "UnknownError";
                error = new PrintErrorState(errId, job.BlockedBy.Message);
            }

            if (job.PrintCompletion.IsCompleted)
            {
                state = PrintJobState.COMPLETED;
            }
            else
            {
                completion = job.PrintCompletion;
                if (job.IsStarted || completion.CompletedElements > 0)
                {
                    pagesProcessed = completion.CompletedPages;
                    pagesTotal = completion.TotalPages;
                    state = PrintJobState.SENDING;
                }
                else
                {
                    state = PrintJobState.WAITING_SPOOL;
                }

                if (error != null)
                {
                    state = error.ErrorId == "PrintCanceled" ? PrintJobState.ERROR_CANCELED : PrintJobState.ERROR;
                }
            }



            return new PrintJobStatus(job.Id, state, error, completion, pagesProcessed, pagesTotal);
        }


        public bool IsEmpty()
        {
            return order.Count == 0;
        }



        /// <summary>
        /// One queue entry in one of three shapes (empty slot, builder, or built job), together
        /// with the token used to cancel it.
        /// </summary>
        class QueueItem
        {
            public readonly IPrintJob printJob;
            public readonly PrintJobID id;
            public readonly IPrintJobBuilder builder;
            public readonly CancellationTokenSource tokenSource;

            public QueueItem(PrintJobID id)
            {
                this.id = id;
            }

            public QueueItem(PrintJobID id, IPrintJobBuilder builder, CancellationTokenSource tokenSource)
            {
                this.id = id;
                this.builder = builder;
                this.tokenSource = tokenSource;
            }


            public QueueItem(PrintJobID id, IPrintJob printJob, CancellationTokenSource tokenSource)
            {
                this.id = id;
                this.printJob = printJob;
                this.tokenSource = tokenSource;
            }


            public bool IsEmpty()
            {
                return builder == null && printJob == null;
            }
        }
    }
}
