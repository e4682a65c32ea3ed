namespace Valrenia.POVX.Printers.Print
{
  /// <summary>
  /// It stores a page and a cut position and exposes neither.
  /// </summary>
  public class PagePrinter
  {
    // bitmask of the page
    private readonly PrintJobPage page;

    // distance from left edge to middle of cut
    private readonly int cutDistance;

    public PagePrinter(PrintJobPage page, int cutDistance)
    {
      this.page = page;
      this.cutDistance = cutDistance;
    }
  }
}
