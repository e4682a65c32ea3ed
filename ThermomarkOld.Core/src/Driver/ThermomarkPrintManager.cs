/*
 * Converts each page bitmap of a job into a printer file through the driver's native steps: bitmap
 * to raster, then raster to print file. For models that merge rasters, the raster paths of a
 * multi-page job are kept in memory until the last page arrives, then merged and converted once.
 * Subclasses provide the step that decodes a base64 image into a file on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valrenia.POVX.ThermomarkOld.Drv;
using Valrenia.POVX.Printers.Print;
using ThermomarkOld.Core.PrintParams;

namespace ThermomarkOld.Core.Driver;

public interface IThermomarkPrintManager
{
  public string WriteBase64BitmapToFile(in PrintJobID jobId, in int seq, in int total,
    in string b64Bitmap);

  public void AddPageBitmapFile(in PrintJobID jobId, in int seq, in int total, in int copies,
    string bmpPath, in double width, in double height,
    in MaterialParams matParams, in UserParams userParams);
}

public abstract class ThermomarkPrintManager
{
  public IThermomarkPrinter Printer { get; }

  /// <summary>
  /// Raster paths of jobs that are being merged, in the order the pages arrived. An entry is
  /// removed once the merge is attempted.
  /// </summary>
  private readonly Dictionary<PrintJobID, List<string>> rasterDict = new ();
  protected readonly ThermomarkDriver drv;

  protected ThermomarkPrintManager(IThermomarkPrinter printer)
  {
    Printer = printer;
    drv = printer.Driver;
  }

  /// <summary>
  /// Returns path to the final print file if the image was the last page and can be sent to printer right away.
  /// Returns null if we should wait for more pages.
  /// </summary>
  public string? AddPageBitmapFile(in PrintJobID jobId, in int seq, in int total, in int copies,
    string bmpPath, in double width, in double height,
    in MaterialParams matParams, in UserParams userParams)
  {
    // The printer's model must implement IThermomarkPrinterModel, or this cast throws
    // InvalidCastException.
    var model     = (IThermomarkPrinterModel)Printer.Model;
    var tempDir   = drv.GetPrintJobDir(jobId);
    var str       = Convert.ToString((seq + 1)); // Чтобы нумерация начиналась с 1 (прежде сырой id = 0)
    var cupsParam = model.PreparePageCupsParams(jobId, seq, total, copies, width, height, matParams, userParams);
    // Files are named "<guid>-<n>", for example "<guid>-1.ras" and "<guid>-1.ras.log" for seq 0.
    var name      = jobId.Guid.ToString() + "-" + str;
    var rasPath   = Path.Combine(tempDir, $"{name}.ras");
    var rasLog    = Path.Combine(tempDir, $"{name}.ras.log");

    // A non-zero native return code is a failed step; its log file tells why.
    if (drv.ImageToRasterBitmapFile(model.ModelId(), jobId.Guid.ToString(), name, bmpPath, copies, cupsParam, rasPath,
      rasLog) != 0)
      throw new IOException($"Page {name} was not converted to a raster, see {rasLog}");

    string prnPath;
    string logPath;

    // A one-page job is never merged, even for a merging model; it goes straight to a single print
    // file.
    if (model.ShouldMergeRasters() && total > 1)
    {
      RememberRasterFile(in jobId, in seq, in total, in copies, rasPath);

      // With total 3, seq 0 and 1 return null, and seq 2 triggers the merge. Pages are merged in
      // arrival order, not sorted by seq.
      if (seq < total - 1)
      {
        return null; // Wait for next command
      }

      var mergeName = jobId.Guid.ToString() + "-merge";
      rasPath = Path.Combine(tempDir, $"{mergeName}.ras");
      var merged = drv.MergeRasters(rasterDict[jobId], rasPath);
      // The entry is dropped before the result is checked, so a failed merge does not leave stale
      // paths behind for the job id.
      ResetPrintJob(jobId);
      if (merged != 0)
        throw new IOException($"Rasters of job {jobId} were not merged into {rasPath}");
      prnPath = Path.Combine(tempDir, $"{mergeName}.prn");
      logPath = Path.Combine(tempDir, $"{mergeName}.prn.log");
    }
    else
    {
      prnPath = Path.Combine(tempDir, $"{name}.prn");
      logPath = Path.Combine(tempDir, $"{name}.prn.log");
    }

    // In the merge case the last page's name and parameter string are used to convert the merged
    // raster.
    if (drv.RasterToCab(model.ModelId(), jobId.Guid.ToString(), name, rasPath, copies, cupsParam, prnPath,
      logPath) != 0)
      throw new IOException($"Raster {rasPath} was not converted to a print file, see {logPath}");

    return prnPath;
  }

  /// <summary>
  /// Creates the job's list on the first page and appends to it afterwards. Only rasPath is stored.
  /// </summary>
  public void RememberRasterFile(in PrintJobID jobId, in int seq, in int total, in int copies, string rasPath)
  {
    if (!rasterDict.TryGetValue(jobId, out var list))
    {
      list = new List<string>();
      rasterDict.Add(jobId, list);
    }

    list.Add(rasPath);
  }

  public void ResetPrintJob(in PrintJobID jobId)
  {
    rasterDict.Remove(jobId);
  }

  public abstract string WriteBase64BitmapToFile(in PrintJobID jobId, in int seq, in int total, in string b64Bitmap);

  private class RasterFile
  {
    private PrintJobID jobId;
    private int seq;
    private int total;
    private int copies;
    private string rasPath;

    public RasterFile(PrintJobID jobId, int seq, int total, int copies, string rasPath)
    {
      this.jobId = jobId;
      this.seq = seq;
      this.total = total;
      this.copies = copies;
      this.rasPath = rasPath;
    }
  }
}
