namespace Valrenia.POVX.Printers.Print
{
  /// <summary>
  /// Encapsulates result of the PrintJobBuilder.AddRasterPage call.
  /// </summary>
  public class PageAddResult
  {
    /// <summary>
    /// Returns true when the Page being added was the last page.
    /// </summary>
    public bool AllPagesAdded { get; }

    /// <summary>
    /// Unix milliseconds of adding all job pages.
    /// </summary>
    public long PagesCompletionEstimationUtc { get; }

    /// <summary>
    /// Constructs a new PageAddResult.
    /// </summary>
    /// <param name="allPagesAdded"><see cref="AllPagesAdded"/></param>
    /// <param name="completionEstimationMs"><see cref="PagesCompletionEstimationUtc"/></param>
    public PageAddResult(bool allPagesAdded, long completionEstimationMs)
    {
      AllPagesAdded = allPagesAdded;
      PagesCompletionEstimationUtc = completionEstimationMs;
    }
  }
}
