/*
 * Pairs one converted page bitmask with its optional metadata string, both fixed at construction.
 */
using Valrenia.POVX.Printers.Data;

namespace Valrenia.POVX.Printers.Print
{
  public class PrintJobPage
  {
    public ImageBitmask Bitmask { get; }
    public string Metadata { get;  }

    public PrintJobPage(ImageBitmask bitmask, string metadata)
    {
      Bitmask = bitmask;
      Metadata = metadata;
    }
  }
}
