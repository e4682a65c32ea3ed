using System.Collections.Generic;
using System.Collections.ObjectModel;
using Valrenia.POVX.Printers.Firmware;

namespace Valrenia.POVX.Printers
{
  /// <summary>
  /// Factory for creation POV2 devices.
  /// Used as fallback for not existing families to support local POV2-printers.
  /// </summary>
  public class Pov2PrinterFamily : IPov2PrinterFamily
  {
    /// <summary>
    /// The name and model list identify this family; the model list holds one entry that differs in
    /// spacing from Pov2PrinterModel.Name.
    /// </summary>
    public string Name { get; } = "POV2Test";

    public bool PrintOffsetsAppliedByDriver { get; } = true;

    public IReadOnlyList<string> ModelNames { get; }
      = new ReadOnlyCollection<string>(new[] { "THERMOMARKGO" });


    public IFirmwareSourceFactory FirmwareSourceFactory { get; }
      = new Pov2FirmwareSourceFactory();
  }
}
