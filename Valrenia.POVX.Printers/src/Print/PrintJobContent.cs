/*
 * Bundles a job's id, config and pages, copying the pages into a read-only array so their order is
 * fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valrenia.POVX.Printers.Print
{
  public class PrintJobContent : IPrintJobContent
  {
    public PrintJobContent(PrintJobID id, PrintConfig config, IEnumerable<PrintJobPage> pages)
    {
      Id = id;
      Config = config;
      Pages = Array.AsReadOnly(pages.ToArray());
    }

    public PrintJobID Id { get;  }

    public PrintConfig Config { get; }
    public IReadOnlyList<PrintJobPage> Pages { get; }
  }
}
