/*
 * Holds one built print job: its content, a composer over that same content, the shared
 * cancellation source and mutable run state. The IsPaused and BlockedBy setters log each old=>new
 * transition before storing it, and the completion state starts from the config's mapping of 0.
 */
using Valrenia.POVX.Logs;
using System;
using System.Threading;

namespace Valrenia.POVX.Printers.Print
{
  public class PrintJob : IPrintJob
  {
    private bool isPaused;
    private Exception blockedBy;

    public PrintJobID Id => Content.Id;
    public IPrintJobContent Content { get;  }

    public bool IsStarted { get; set; }

    public bool IsPaused
    {
      get => isPaused;
      set
      {
        PLog.VTM($"PrintJob[{Id}]: IsPaused: {isPaused}=>{value}");
        isPaused = value;
      }
    }

    public Exception BlockedBy
    {
      get => blockedBy;
      set
      {
        PLog.VTM($"PrintJob[{Id}]: Is now BlockedBy: {blockedBy}=>{value}");
        blockedBy = value;
      }
    }


    public CancellationTokenSource CancelTokenSource { get; }

    public PagesComposer Composer { get; }

    public PrintCompletion PrintCompletion { get; set; }

    public PrintJob(PrintJobContent content, CancellationTokenSource cts)
    {
      Content = content;
      Composer = new PagesComposer(content);
      CancelTokenSource = cts;
      this.PrintCompletion = Content.Config.CompletionFromInt(0);
    }
  }
}
