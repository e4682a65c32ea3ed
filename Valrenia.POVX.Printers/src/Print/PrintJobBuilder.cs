using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Data;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Valrenia.POVX.Printers.Print
{
  /// <summary>
  /// Raised from worker threads, once for each page that converts successfully.
  /// </summary>
  public class PageProcessedEvenArgs : EventArgs
  {
    public PageProcessedEvenArgs(PrintJobID id, int pageIndex, int processed, int totalPagesCount)
    {
      Id = id;
      PageIndex = pageIndex;
      TotalProcessed = processed;
      TotalPages = totalPagesCount;
    }

    public PrintJobID Id { get; }
    public int PageIndex { get; }
    public int TotalProcessed { get; }
    public int TotalPages { get; }

  }

  public class PrintJobBuilder : IPrintJobBuilder
  {
    private int addedPagesCount;
    private int processedPagesCount;

    /// <summary>
    /// When this is true, conversion starts as each page is added; otherwise the sources are kept
    /// until FinishPreprocessing.
    /// </summary>
    private readonly bool processImmediately;
    
    private readonly ConcurrentDictionary<int, Task<PrintJobPage>> pageTasksDictionary;

    private readonly ConcurrentDictionary<int, IRasterImageSource> imageSourcesDictionary;

    private readonly ConcurrentDictionary<int, Tuple<bool, string>> pageOptionsDictionary;

    public readonly CancellationTokenSource cancelTokenSource;

    private readonly object _lock = new object();

    public EventHandler<PageProcessedEvenArgs> PageProcessed;

    private readonly long jobCreationTime;

    public PrintJobID Id { get; }
    public PrintConfig Config { get; }

    public int TotalPagesCount { get; }

    public int AddedPagesCount { get { lock (_lock) { return addedPagesCount; } } }
    public int ProcessedPagesCount { get { lock (_lock) { return processedPagesCount; } } }

    public bool AutoQueue { get; }

    /// <summary>
    /// Creates a new PrintJobBuilder, use one builder per only one Print Job creation.
    /// </summary>
    /// <param name="tokenSource">External cancellation token source to be used for tasks.</param>
    /// <param name="processImmediately">When set, all page conversions are pushed to threads. Otherwise are delayed to FinishPreprocessing</param>
    public PrintJobBuilder(
      PrintJobID id,
      PrintConfig config,
      CancellationTokenSource tokenSource,
      bool processImmediately = true,
      bool autoQueue = true)
    {
      this.cancelTokenSource = tokenSource;
      Id = id;
      Config = config;
      TotalPagesCount = config.PagesCount;
      this.AutoQueue = autoQueue;
      this.processImmediately = processImmediately;
      if (!processImmediately)
      {
        this.imageSourcesDictionary =
          new ConcurrentDictionary<int, IRasterImageSource>(1, TotalPagesCount);
        this.pageOptionsDictionary =
          new ConcurrentDictionary<int, Tuple<bool, string>>(1, TotalPagesCount);
      }
      pageTasksDictionary
        = new ConcurrentDictionary<int, Task<PrintJobPage>>(1, TotalPagesCount);

      jobCreationTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    /// <summary>
    /// Adds raster image as a page of the print job.
    /// </summary>
    /// <param name="pageIndex">Page index (starts from zero).</param>
    /// <param name="source">Page image.</param>
    /// <param name="autoDispose">When set, the image is to be dipsosed when page
    /// conversion task finishes.</param>
    /// <param name="metadata">Page metadata that can be used to resolve gaps.</param>
    /// <returns>Page add result object</returns>
    /// <exception cref="ArgumentException">Page with this index already added.
    /// When <see cref="processImmediately"/> flag is not set, this exception
    /// is thrown when <see cref="FinishPreprocessing"/> is called.</exception>
    public PageAddResult AddRasterPage(int pageIndex, IRasterImageSource source,
      bool autoDispose = true, string metadata = null)
    {
      PLog.VTM($"index={pageIndex} autoDispose={autoDispose} metadata={metadata}");
      lock (_lock)
      {
        if (processImmediately)
        {
          // A duplicate index is ignored and returns false with -1, so it never counts toward
          // completion.
          if (pageTasksDictionary.ContainsKey(pageIndex))
          {
            PLog.VTM($"Duplicate page #{pageIndex} added, ignored");
            return new PageAddResult(false, -1);
          }

          addedPagesCount++;
          // The token only stops a task that has not started yet; a running conversion is not
          // interrupted.
          var convert = Task.Run(GetPageConverter(pageIndex, source, autoDispose, metadata), cancelTokenSource.Token);
          if (!pageTasksDictionary.TryAdd(pageIndex, convert))
          {
            PLog.VTM($"Duplicate page #{pageIndex} added, FIXME: duplicate task started!");
            throw new ArgumentException($"Duplicate page added at index {pageIndex}");
          }
        }
        else
        {
          if (!imageSourcesDictionary.TryAdd(pageIndex, source))
          {
            PLog.VTM($"Duplicate page #{pageIndex} added, ignored");
            return new PageAddResult(false, -1);
          }

          pageOptionsDictionary[pageIndex] = Tuple.Create(autoDispose, metadata);
          addedPagesCount++;
        }
        long expectedCompletionMs = -1;
        var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        // The first page's time is treated as startup, so the estimate begins from the second
        // page. For example, 3 pages added 1000 ms after creation gives 1000/2+50 = 550 ms per
        // page; with 10 pages total, 7 remain, so completion is 3850 ms from now.
        var pagesToStart = 1;
        // This avoids dividing by zero and skips the estimate when the clock did not advance.
        if (now > jobCreationTime && addedPagesCount > pagesToStart)
        {
          var perPageProcessing = ((now - jobCreationTime)
            / (this.addedPagesCount - pagesToStart)) + 50;
          var remainingPages = this.TotalPagesCount - this.addedPagesCount;
          var totalRemainingTime = perPageProcessing * remainingPages;
          expectedCompletionMs = now + totalRemainingTime;
          PLog.VTM($"Added page at [{pageIndex}], total added: {this.addedPagesCount}/{this.TotalPagesCount}." +
            $"Time per page: {perPageProcessing}ms, estimated completion in {totalRemainingTime}ms");
        }
        else
        {
          PLog.VTM($"Added page at [{pageIndex}], total added: {this.addedPagesCount}/{this.TotalPagesCount}. (Time: {jobCreationTime}:{now}, skipping completion estimation)");
        }


        return new PageAddResult(
          addedPagesCount == TotalPagesCount, 
          expectedCompletionMs);
      }
    }

    private void OnPageProcessed(int pageIndex)
    {
      int processed;
      lock (_lock)
      {
        processed = ++processedPagesCount;
      }
      PLog.VTM($"Processed page #{pageIndex}, total processed: {processed}/{TotalPagesCount}");
      this.PageProcessed?.Invoke(this, new PageProcessedEvenArgs(Id, pageIndex, processed, TotalPagesCount));
    }

    /// <summary>
    /// Returns page converter used internally.
    /// </summary>
    /// <param name="pageIndex"></param>
    /// <param name="image"></param>
    /// <param name="autoDispose"></param>
    /// <param name="metadata"></param>
    /// <returns></returns>
    private Func<PrintJobPage> GetPageConverter(int pageIndex, 
      IRasterImageSource image, bool autoDispose = true, string metadata = null)
    {
      // Progress is counted only on success; failures are rethrown so that Task.WhenAll faults.
      return () =>
      {
        var success = true;
        try
        {
          // When autoDispose is false, the caller keeps ownership of the image.
          if (!autoDispose) return Convert(image, metadata);
          using (image)
          {
            return Convert(image, metadata);
          }
        }
        catch (Exception e)
        {
          PLog.VTM($"Failed to convert page {pageIndex}: {e}");
          success = false;
          throw;
        }
        finally
        {
          PLog.VTM($"Finished converting page {pageIndex} for {Id}: success=" + success);
          if (success) OnPageProcessed(pageIndex);
        }
      };
    }

    private PrintJobPage Convert(IRasterImageSource source, string metadata)
    {
      // A new converter is made for each page so that parallel tasks share no converter state.
      var converter = new BitmaskConverter(Config.ConverterConfig);
      return new PrintJobPage(converter.ConvertToBitmask(source), metadata);
    }

    /// <summary>
    /// Starts conversion of the raster pages to the target bitmasks, if not yet started.
    /// </summary>
    /// <returns></returns>
    public Task FinishPreprocessing()
    {
      // This needs exactly TotalPagesCount pages. With delayed processing, a missing index throws
      // KeyNotFoundException from the dictionary.
      if (!AllPagesAdded())
      {
        return Task.FromException(new Exception($"Not all pages were added: {AddedPagesCount}/{TotalPagesCount}"));
      }
      lock (_lock)
      {
        // A second call in delayed mode finds the tasks already started and does not start them
        // again.
        if (!processImmediately && pageTasksDictionary.IsEmpty)
        {
          PLog.VTM("Starting delayed preprocess tasks...");
          for (int i = 0; i < TotalPagesCount; i++)
          {
            var success = pageTasksDictionary.TryAdd(i,
              Task.Run(GetPageConverter(i, imageSourcesDictionary[i],
                pageOptionsDictionary[i].Item1, pageOptionsDictionary[i].Item2),
                cancelTokenSource.Token));
            if (!success)
            {
              PLog.VTM($"Duplicate page task #{i} started");
              throw new ArgumentException($"Duplicate page task started at index {i}");
            }
          }
        }
      }

      return Task.WhenAll(pageTasksDictionary.Values);
    }

    public bool AllPagesAdded()
    {
      return TotalPagesCount == AddedPagesCount;
    }

    public bool AllPagesProcessed()
    {
      return TotalPagesCount == ProcessedPagesCount;
    }

    /// <summary>
    /// Stops all preprocessing tasks.
    /// </summary>
    public void CancelPreprocessing()
    {
      try
      {
        cancelTokenSource.Cancel();
      }
      catch (AggregateException e)
      {
        PLog.VTM("Some of the cancelled preprocess tasks thrown exceptions " + e.Message);
        foreach(var ex in e.InnerExceptions)
        {
          PLog.VM("Exception in task: " + ex.Message);
        }
      }
    }

    /// <summary>
    /// Prepares and builds PrintJob asynchronously.
    /// </summary>
    /// <returns></returns>
    public async Task<IPrintJob> BuildPrintJobAsync()
    {
      // First, ensure that all preprocess tasks are finished.
      await FinishPreprocessing();

      var pages = new PrintJobPage[TotalPagesCount];
      // Pages are placed by page index.
      for (int i = 0; i < TotalPagesCount; i++)
      {
        pages[i] = await pageTasksDictionary[i];
      }

      return new PrintJob(new PrintJobContent(Id, Config, pages), cancelTokenSource);
    }
  }
}
