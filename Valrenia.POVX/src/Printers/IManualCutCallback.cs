namespace Valrenia.POVX.Printers
{
  /**
   * This callback is used during printer manual cuts.
   * All others printer threads are still operational.
   */
  public interface IManualCutCallback
  {
    /**
     * Called when printer starts the cut movement and ready to accept cut confirmation.
     * Call PrinterJob#cut() to move the material.
     */
    void CutStart();

    /**
     * Called, when no button cut is done in time.
     */
    void CutTimeout();

    /**
     * Called if Cabin detected.
     * Cut readiness was aborted.
     */
    void CutOK();
  }
}
