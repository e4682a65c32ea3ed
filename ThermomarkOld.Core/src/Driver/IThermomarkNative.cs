/*
 * Declares the contracts the driver layer is built on: a printer that exposes its driver, its
 * queue manager and a way to send a finished print file; a printer model that builds the per-page
 * parameter string and says whether pages should be merged; and the native steps that turn a
 * bitmap into a raster and a raster into a printer file. Each native step returns an int status,
 * and callers in this code treat only zero as success.
 */
using System.Collections.Generic;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Print;

namespace ThermomarkOld.Core.Driver;

public interface IThermomarkPrinter : IPrinter
{
  public IPrintQueueManager GetPrintQueueManager();
  public ThermomarkDriver Driver { get; }
  void SendPrintJob(string prnFilePath);
  bool IsBonded();
  public bool IsDiscovered();
}

public interface IThermomarkPrinterModel : IPrinterModel
{
  public Thermomark ModelId();

  public string PreparePageCupsParams(in PrintJobID printJobId, in int seq, in int total, in int copies,
    in double width, in double height,
    in PrintParams.MaterialParams materialParams, in PrintParams.UserParams userParams);

  /// <summary>
  /// Read by ThermomarkPrintManager.AddPageBitmapFile together with total &gt; 1 to decide whether
  /// page rasters are collected and merged into one print file.
  /// </summary>
  public bool ShouldMergeRasters();
}

public interface IThermomarkNative
{
  int MergeRasters(List<string> stringArray, string outputFile);

  int ImageToRasterBitmapFile(Thermomark model, string jobId, string pageName,
    string bitmapFilePath, int copies, string aparams, string outputFile, string logFile);

  int ImageToRasterBitmapRgba8888(Thermomark model, string jobId, string pageName,
    nint pixels, int width, int height, int stride, int copies, string aparams, string outputFile, string logFile);

  int RasterToCab(Thermomark model, string jobId, string pageName,
    string inputFile, int copies, string aparams, string outputFile, string logFile);

  int RasterToM14(Thermomark model, string jobId, string pageName,
    string inputFile, string aparams, string outputFile, string logFile);
}
