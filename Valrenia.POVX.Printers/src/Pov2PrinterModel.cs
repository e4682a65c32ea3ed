/*
 * Describes one printer model at 8 dots per millimetre, tied to a newly created Pov2PrinterFamily.
 */
namespace Valrenia.POVX.Printers
{
  /// <summary>
  /// POV2 printer.
  /// </summary>
  public class Pov2PrinterModel : IPrinterModel
  {
    public string Name { get; } = "THERMOMARK GO";

    public double Dpmm() => 8.0;

    public IPrinterFamily Family { get; } = new Pov2PrinterFamily();
  }
}
