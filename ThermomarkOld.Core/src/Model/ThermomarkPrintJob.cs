namespace ThermomarkOld.Core.Model
{
    /// <summary>
    /// A print job queued on the Android print manager, keyed there by its PrintJobID.
    /// </summary>
    public class ThermomarkPrintJob
    {
    }
}
