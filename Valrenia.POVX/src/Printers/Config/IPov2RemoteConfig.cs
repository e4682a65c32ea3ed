using System;

namespace Valrenia.POVX.Printers.Config
{
    /// <summary>
    /// Printer-side config state: updates are requested and cancelled here, and local edits stay
    /// pending until sent.
    /// </summary>
    public interface IPov2RemoteConfig
    {
        /// <summary>
        /// Requests an update of the config from the printer.
        /// </summary>
        void RequestUpdate();

        /// <summary>
        /// Cancels a requested update.
        /// </summary>
        void CancelUpdate();

        /// <summary>
        /// True if an update is requested.
        /// </summary>
        bool UpdateRequested { get; }

        /// <summary>
        /// True if an updated config is available.
        /// </summary>
        bool HasUpdatedConfig { get; }

        /// <summary>
        /// Triggered when the synchronization state changes.
        /// </summary>
        event EventHandler SyncStateChanged;

        /// <summary>
        /// Gets the error of the last synchronization, if any.
        /// </summary>
        object LastSyncError { get; }

        /// <summary>
        /// True if there are changes not yet sent to the printer.
        /// </summary>
        bool HasPendingChanges { get; }

        /// <summary>
        /// Cancels the changes not yet sent to the printer.
        /// </summary>
        void CancelPendingChanges();

        /// <summary>
        /// Gets a config editor.
        /// </summary>
        IPov2ConfigEditor Editor { get; }

        /// <summary>
        /// Resets the config values to their default.
        /// </summary>
        void ResetToDefaults();
    }
}
