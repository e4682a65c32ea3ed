namespace Valrenia.POVX.Printers.Config
{
    /// <summary>
    /// Manages the synchronization between the local configuration instance and the printer configuration.
    /// </summary>
    public interface IConfigSyncManager
    {
        /// <summary>
        /// Gives the timestamp of the last synchronization.
        /// </summary>
        long LastSyncTime { get; }

        /// <summary>
        /// Requests to pull the current configuration from the printer and to update this time stamp. Will return immediately.
        /// The local configuration will become read only until the pull is complete.
        /// If a push is requested while or after the pull is requested, the config gets updated after the push is complete,
        /// so that the pushed values are replaced with the current printer values.
        /// </summary>
        void RequestCurrentValues();

        /// <summary>
        /// Cancels a not finished config pull.
        /// </summary>
        void CancelSync();

        /// <summary>
        /// Sends the local config to the printer. Can only succesffully push once, so the objcet needs to be retrieved with getConfig before.
        /// </summary>
        /// <param name="config">The config to send.</param>
        void PushConfiguration(IConfiguration config);

        /// <summary>
        /// Cancels a not finished push, e.g. due problems with the connection. Will retrieve the current values after that.
        /// </summary>
        void CancelPush();
    }
}
