namespace Valrenia.POVX.Printers
{
    /// <summary>
    /// Adds the firmware factory that POV2 images need on top of the base family.
    /// </summary>
    public interface IPov2PrinterFamily : IPrinterFamily
    {
        /// <summary>
        /// POV2 printers have additional requirements to firmware images.
        /// This interface allows building suitable firmware source.
        /// </summary>
        IFirmwareSourceFactory FirmwareSourceFactory { get; }

    }
}
