namespace Valrenia.POVX.Printers.Print;

public class QueueStatusArgs : EventArgs
{
  public QueueStatus QueueStatus { get; }
  public QueueStatusArgs(QueueStatus status)
  {
    QueueStatus = status;
  }
}

public class JobStatusArgs : EventArgs
{
  public PrintJobStatus Status { get; }
  public JobStatusArgs(PrintJobStatus status)
  {
    Status = status;
  }
}

public class JobCompletionArgs : EventArgs
{
  public JobCompletionArgs(IPrintJob job, PrintCompletion completion)
  {
    Job = job;
    Completion = completion;
  }

  public IPrintJob Job {  get; }
   public PrintCompletion Completion { get; }

}

/// <summary>
/// This data structure is being used to present the completion percent of a specific
/// print job (during job.CompletionPercentChanged).
///  
/// It is used both for the Valrenia and Brother printers as of 16.7.2024
/// 
/// Print job elements include all the dividers, 1-n card, and the last divider (n + n +1). 
/// </summary>
public class PrintCompletion
{
  /// <summary> The number of page elements completed already </summary>
  public int CompletedElements { get; }
  /// <summary> The total number of elements to be completed </summary>
  public int TotalElements { get; }

  public PrintCompletion(int completedElements, int pagesPerCopy, int totalCopies)  {
    PagesPerCopy = pagesPerCopy;
    TotalCopies = totalCopies;
    TotalPages = pagesPerCopy * totalCopies;
    CompletedElements = completedElements;
    // Dividers wrap every page: 2 copies of 7 pages give 14 pages and 29 elements, 15 of them
    // dividers.
    TotalElements = TotalPages * 2 + 1;  // 1 divider + one page + 1 divider + ... + 1 divider
    if (completedElements > TotalElements)
      throw new ArgumentException(
          $"CompletedElements({completedElements})>TotalElements({TotalElements})",
          nameof(completedElements)
          );
  }

  public bool IsCompleted { get => CompletedElements == TotalElements; }
  public bool AllPagesCompleted { get => CompletedPages == TotalPages; }
  /// <summary>
  /// Elements alternate divider, page, divider, so an odd completed count means a page comes next.
  /// </summary>
  public bool IsPageNext { get => !IsCompleted && CompletedElements % 2 == 1;}
  public bool IsDividerNext { get => !IsCompleted && CompletedElements % 2 == 0; }

  public int CompletedPages { get => CompletedElements / 2; }
  public int TotalPages { get; }
  /// <summary>
  /// For 3 completed elements this gives 1 page and 2 dividers.
  /// </summary>
  public int CompletedDividers { get => (CompletedElements / 2) + (CompletedElements % 2); }
  public int TotalDividers { get => TotalPages + 1; }
  /// <summary>
  /// Divides by PagesPerCopy, so a zero value throws here and in the other copy properties.
  /// </summary>
  public int CopiesCompleted { get => CompletedPages / PagesPerCopy; }
  /// <summary> Get how many copies are to be printed </summary>
  public int TotalCopies { get; }
  ///<summary>Get the amount of pages in one copy (normally 7) </summary>
  public int PagesPerCopy { get; }
  ///<summary>
  ///How many pages of the current. This is not a 0 ... PagesPerCopy, where 0 means current copy is 0 pages printed.
  ///Rather this is from 0 ... (PagesPerCopy - 1), where 0 means current copy the first of PagesPerCopy has been completed already. 
  ///For this reason, though CurrentPage == PagesPerCopy means the copy is completed, UI will not show CurrentPage == PagesPerCopy.
  ///Rather UI will use CurrentCopyString(current_copy, copy_total, (CurrentPageOfCopy + 1)) instead of CurrentCopyString(current_copy, copy_total, CurrentPageOfCopy).
  ///This way with CompletedPages == PagesPerCopy - 1 means processing the last page of PagesPerCopy of current copy and we get UI string "x/x x/x 7/7" just as we want. 
  /// </summary>
  public int CompletedPagesOfCurrentCopy{ get => CompletedPages % PagesPerCopy; }
  /// <summary> Get Current Copy in UI terms, which is 1-based (unlike internal CopiesCompleted that is 0-based).
  /// So when no printing is done, CurrentCopy == 1.
  /// When all copies are complete, CurrentCopy == TotalCopies == CopiesCompleted.
  /// </summary>
  public int CurrentCopy { get => (CompletedPages / PagesPerCopy) + ((CompletedPages == TotalPages) ? 0 : 1); }
  /// <summary>
  /// Once all pages are done this reports PagesPerCopy, so the last copy shows as 7/7 instead of
  /// wrapping to 1.
  /// </summary>
  public int CurrentPageOfCopy { get => (CompletedPages == TotalPages) ? PagesPerCopy : (CompletedPages % PagesPerCopy + 1) ; }


  override public String ToString()
  {
    return String.Format("Completed:[{0}/{1}]", CompletedElements, TotalElements);
  }
}
