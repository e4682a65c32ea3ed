namespace Valrenia.POVX.Printers
{
  /**
   * Printer model.
   */
  public interface IPrinterModel
    {
    /**
     * Returns model name such as POV UG 3.
     */
    string Name { get; }

    /**
     * Returns family used to  print on this model.
     */
    IPrinterFamily Family { get; }

    /// Returns the value used to compute number of printer sensor steps
    /// to cross one millimeter.
    /// <para>It is a constant value for a given printer model. The method might be
    /// removed in the future if printers are changed to provide it in the status block
    /// instead.</para>
    double Dpmm();
  }
}
