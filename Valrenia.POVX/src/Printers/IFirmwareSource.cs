namespace Valrenia.POVX.Printers
{
    /// <summary>
    /// A firmware image as read by an IFirmwareSourceFactory.
    /// </summary>
    public interface IFirmwareSource
    {
    }
}
