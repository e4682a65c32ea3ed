namespace Valrenia.POVX.Printers.Connection
{
    /// <summary>
    /// IsConnected reflects the live link; LastConnectedTimestamp stays after a disconnect.
    /// </summary>
    public interface IConnectionStatusProvider
    {
        /// <summary>
        /// Checks if the printer is actually connected to the device.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Gives the timestamp of the last connection.
        /// </summary>
        long LastConnectedTimestamp { get; }
    }
}
