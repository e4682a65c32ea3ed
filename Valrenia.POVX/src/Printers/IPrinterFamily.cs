using System.Collections.Generic;

namespace Valrenia.POVX.Printers
{
  /**
   * Representation of a printer family.
   * Driver implementation is created for a family and can drive any printer model
   * from the family.
   */
  public interface IPrinterFamily
  {
    /**
     * Returns name of this printer family suitable for showing to user.
     */
    string Name { get; }

    /**
     * Returns a list of all model names supported by this family.
     * Latest model first: this convention is used by first printer app
     * where this information is used.
     */
    IReadOnlyList<string> ModelNames { get; }

    /**
     * Indicates whether drivers offset corrections during print job 
     * or expects app to performe this corrections externally. If this 
     * flag is set to false then for each print job app should calcualte 
     * with PrintOffsets, which returns exact values, needed by printer 
     * driver. If flag is true, than no additional conversions needed.
     */
    bool PrintOffsetsAppliedByDriver { get; }

  }
}
