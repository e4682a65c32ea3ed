using Valrenia.POVX.Printers.Status;

namespace Valrenia.POVX.Printers
{
  /**
   * Debug interface for printer, used for testing and debug purposes
   * only, this interface is not a part of printer API and may be changed
   * without prior notice.
   */
  public interface IDebugPrinter
  {
    /**
     * Returns a debug status entry for the printer.
     * Use functions of this interface for printer customization and tests only.
     */
    IDebugStatus GetDebugStatus();

    /**
     * Dis / enables manual cut mode. This job overrides global config profile for
     * this session.
     * @param manualCutter true dis / enables manual mode, auto mode otherwise.
     */
    void SetManualCutter(bool manualCutter);
  }
}
