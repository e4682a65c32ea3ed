/*
 * Tracks a single print job at a time and turns incoming bitmap pages into a print file that is
 * then sent to the printer. Pages arrive through AddBitmapPage, which hands each one to
 * ThermomarkPrintManager; once the manager returns a final file path, the job is sent straight
 * away. All job state lives in four fields guarded by _jobLock. File conversion, sending and event
 * raising run outside that lock, and every state change ends with a QueueStateChanged event that
 * carries a fresh snapshot from GetQueueStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Print;
using Valrenia.POVX.Printers.Print.Errors;
using Valrenia.POVX.ThermomarkOld.Drv;

namespace ThermomarkOld.Core.Driver;

public interface IPrintQueueManager : IBasicPrintControls
{
  event EventHandler<QueueStatusArgs> QueueStateChanged;

  QueueStatus GetQueueStatus();

  void AddBitmapPage(PrintJobID jobId, int seq, int total, int copies,
    string imageBase64, double width, double height,
    in PrintParams.MaterialParams matParams, in PrintParams.UserParams userParams);
}

public class PrintQueueManager
  : IPrintQueueManager
{
  private readonly ThermomarkPrintManager printManager;
  /// <summary>
  /// Guards currentId, currentJobPath, currentState and lastError. No other work is done while
  /// holding it.
  /// </summary>
  private readonly object _jobLock = new();

  private PrintJobID? currentId = null;
  private string? currentJobPath;
  private PrintJobState currentState = PrintJobState.Idle;
  private PrintJobException? lastError;

  public PrintQueueManager(ThermomarkPrintManager printManager)
  {
    this.printManager = printManager;
  }

  public event EventHandler<QueueStatusArgs>? QueueStateChanged;

  /// <summary>
  /// A page whose jobId differs from the current job replaces that job. A page for a job that
  /// already failed is dropped. When the manager reports the last page, the job is sent
  /// synchronously on the caller's thread.
  /// </summary>
  public void AddBitmapPage(PrintJobID jobId, int seq, int total, int copies, 
    string imageBase64, double width, double height, 
    in PrintParams.MaterialParams matParams, in PrintParams.UserParams userParams)
  {
    PLog.VMC();
    string? nextPath;
    PrintJobID? prevId;
    PrintJobException? prevError;

    lock (_jobLock)
    {
      if (currentState == PrintJobState.Sending)
      {
        throw new InvalidOperationException("Unable to prepare next print job while previous is still being sent");
      }

      // Only Idle moves to ReadyToSend. Done, Error and Failed are left unchanged and just logged,
      // so a page added after a finished job keeps the Done state until sending starts again.
      if (currentState == PrintJobState.Idle)
      {
        PLog.VTM($"Starting new print job: {jobId}, total={total}, copies={copies}");
        currentState = PrintJobState.ReadyToSend;
      }
      else if (currentState != PrintJobState.ReadyToSend)
      {
        PLog.VTM($"WARNING! Adding page to print job in state: {currentState}");
      }

      prevError = lastError;
      prevId = currentId;
      currentId = jobId;
    }

    // The previous error is discarded together with the old job, so a new job id always starts
    // clean even if the old one had failed.
    if (prevId is { } jobToClear && jobToClear != jobId)
    {
      PLog.VTM($"PrintJob {jobToClear} was overriden with {jobId}, performing cleanup for previous job");
      CleanupPrintJob(jobToClear);

      lock (_jobLock)
      {
        currentJobPath = null;
        lastError = null;
        currentState = PrintJobState.ReadyToSend;
      }

      OnJobStateChanged();
    }
    else if (prevError != null)
    {
      PLog.VTM($"PrintJob {jobId} has already failed, ignoring page: {seq}/{total}");
      return; // error must be cleared by SetWhenReady before it can be retried
    }

    // Any exception while writing or converting the page becomes an "UnknownError" in the Error
    // state. Later pages of the same id are then ignored until the error is cleared.
    try
    {
      PLog.VTM($"Writing bitmap to file for job [{jobId}], original base64 length={imageBase64?.Length}");
      var imgPath = printManager.WriteBase64BitmapToFile(jobId, seq, total, imageBase64);
      PLog.VTM($"Finished writing bitmap to file for job [{jobId}]: {imgPath}");
      nextPath = printManager.AddPageBitmapFile(jobId, seq, total, copies, imgPath, width, height, matParams, userParams);

      // Null means the manager is still collecting rasters for a merged job. The state stays
      // ReadyToSend and nothing is sent yet.
      if (nextPath == null)
      {
        PLog.VTM($"Waiting for additional pages for {jobId}, current: {seq+1}/{total}");
        return;
      }

      PLog.VTM($"All pages for {jobId} were prepared: {seq+1}/{total}");
    }
    catch (Exception e)
    {
      PLog.VTM($"Failed to prepare printJob {jobId} for sending: {e}");

      lock (_jobLock)
      {
        lastError = new PrintJobException(jobId, "UnknownError", e.Message);
        currentState = PrintJobState.Error;
      }

      OnJobStateChanged();
      return;
    }

    lock (_jobLock)
    {
      currentJobPath = nextPath;
    }

    SendCurrentJob();
  }

  private void CleanupPrintJob(PrintJobID jobId)
  {
    PLog.VMC();
  }

  /// <summary>
  /// Sends the stored file for the current job. The state moves to Sending and then to Done or
  /// Failed, and an event is raised at each of the two steps.
  /// </summary>
  private void SendCurrentJob()
  {
    PLog.VMC();
    PrintJobID jobId;
    string filePath;
    bool wasSent = false;

    lock (_jobLock)
    {
      if (currentId is not { } id0 || currentJobPath == null)
      {
        PLog.VTM($"Nothing to send, skipping");
        return;
      }

      jobId = id0;
      filePath = currentJobPath;

      // Stops a second concurrent call from sending the same file twice.
      if (currentState == PrintJobState.Sending)
      {
        PLog.VTM($"Already sending job {jobId}, skipping duplicate request");
        return;
      }

      // A retry from Failed clears the old error before sending again; the failed send's error is
      // only reported until that point.
      if (currentState == PrintJobState.Failed)
      {
        PLog.VTM($"Retrying job {jobId} after error: {lastError.ErrorId}/{lastError.Message}");
        lastError = null;
      }

      currentState = PrintJobState.Sending;
    }

    OnJobStateChanged();

    try
    {
      printManager.Printer.SendPrintJob(filePath);
      wasSent = true;
    }
    catch (Exception e)
    {
      PLog.VTM($"Failed to send printJob {jobId}: {e}");

      lock (_jobLock)
      {
        lastError = new PrintJobException(jobId, "BadConnection", e.Message);
        currentState = PrintJobState.Failed;
      }
    }
    finally
    {
      // The finally block decides the end state from wasSent alone, so the state set in the catch
      // block is rewritten to the same Failed value.
      lock (_jobLock)
      {
        currentState = wasSent
          ? PrintJobState.Done
          : PrintJobState.Failed;
      }

      OnJobStateChanged();
    }
  }

  private void OnJobStateChanged()
  {
    PLog.VMC();
    QueueStateChanged?.Invoke(this, new QueueStatusArgs(GetQueueStatus()));
  }

  /// <summary>
  /// Idle gives an empty queue. Done gives an empty queue with the job passed as the second
  /// argument. Every other state gives a one-entry queue. currentId.Value is safe here because only
  /// AddBitmapPage leaves Idle, and it sets currentId as it does so.
  /// </summary>
  public QueueStatus GetQueueStatus()
  { 
    lock (_jobLock)
    {
      var state0 = currentState;

      if (state0 == PrintJobState.Idle)
      {
        var queue = new List<PrintJobStatus>();
        return new QueueStatus(queue.AsReadOnly(), null);
      }

      PrintErrorState? error = null;

      if (lastError is { } e0)
      {
        error = new PrintErrorState(e0.ErrorId, e0.Message);
      }

      var state = new PrintJobStatus(currentId.Value, state0, error, null, -1, -1);

      if (state0 == PrintJobState.Done)
      {
        var queue = new List<PrintJobStatus>();
        return new QueueStatus(queue.AsReadOnly(), state);
      }

      return new QueueStatus(new[] { state }.ToList().AsReadOnly(), null);
    }
  }

  public IPrinter GetPrinter()
  {
    return printManager.Printer;
  }

  /// <summary>
  /// Resends only if a job id and file path are stored; otherwise SendCurrentJob logs and returns.
  /// </summary>
  public void RepeatLastPrintJob()
  {
    PLog.VMC();
    SendCurrentJob();
  }

  /// <summary>
  /// Resets everything to Idle. The event is raised only when a job was actually present.
  /// </summary>
  public void ClearLastPrintJob()
  {
    PLog.VMC();

    PrintJobID? idToClear;

    lock (_jobLock)
    {
      idToClear = currentId;
      currentId = null;
      currentJobPath = null;
      lastError = null;
      currentState = PrintJobState.Idle;
    }

    if (idToClear.HasValue)
    {
      CleanupPrintJob(idToClear.Value);
      OnJobStateChanged();
    }
  }
}
