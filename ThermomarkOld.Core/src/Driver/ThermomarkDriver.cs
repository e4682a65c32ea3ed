/*
 * Base for the platform driver. It supplies the native conversion steps and the app's storage
 * roots, and builds the folders used for PPD files and per-job temporary files from those roots.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Valrenia.POVX.Drivers;
using Valrenia.POVX.Printers.Print;
using Valrenia.POVX.ThermomarkOld.Drv;

namespace ThermomarkOld.Core.Driver;

[DataContract(Name = $"{STR.DRV_ID_BASE}.Driver")]
public abstract class ThermomarkDriver : IDriver, IThermomarkNative
{
  public abstract void InitHandlers(Valrenia.POVX.Discovery.IDiscoveryManagerCallback? callback);
  public const string PPD = "ppd";
  public const string PRINT_TEMP = "print_temp";
  public abstract string GetFilesDir();
  public abstract string GetCacheDir();
  public abstract int MergeRasters(List<string> stringArray, string outputFile);

  public abstract int ImageToRasterBitmapFile(Thermomark model, string jobId, string pageName,
    string bitmapFilePath, int copies, string aparams, string outputFile, string logFile);

  public abstract int ImageToRasterBitmapRgba8888(Thermomark model, string jobId, string pageName,
    nint pixels, int width, int height, int stride, int copies, string aparams, string outputFile, string logFile);

  public abstract int RasterToCab(Thermomark model, string jobId, string pageName,
    string inputFile, int copies, string aparams, string outputFile, string logFile);

  public abstract int RasterToM14(Thermomark model, string jobId, string pageName,
    string inputFile, string aparams, string outputFile, string logFile);

  /// <summary>
  /// Directory.CreateDirectory does nothing when the folder already exists, so this can be called
  /// on every lookup.
  /// </summary>
  public string GetPpdDir()
  {
    var ppdDir = Path.Combine(GetFilesDir(), PPD);
    Directory.CreateDirectory(ppdDir);
    return ppdDir;
  }

  /// <summary>
  /// Only builds the path; it neither checks for the file nor creates it. The name comes from the
  /// family's model-to-PPD map.
  /// </summary>
  public string GetPpdFilePath(Thermomark model)
  {
    var name = ThermomarkPrinterFamily.PpdFile(model);
    var file = Path.Combine(GetPpdDir(), name);
    return file;
  }

  /// <summary>
  /// One folder per job Guid under cache/print_temp, created on demand. ThermomarkPrintManager
  /// writes every .ras, .prn and log file of the job here.
  /// </summary>
  public string GetPrintJobDir(PrintJobID id)
  {
    var dir = Path.Combine(GetCacheDir(), PRINT_TEMP, id.Guid.ToString());
    Directory.CreateDirectory(dir);
    return dir;
  }
}
