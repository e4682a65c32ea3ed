using System;
using System.Threading.Tasks;

namespace Valrenia.POVX.Printers.Connection
{
    /// <summary>
    /// Raised with the new connection state in the event args.
    /// </summary>
    public delegate void ChangedConnectionStateHandler(object sender, ChangedConnectionStateEventArgs args);

    /// <summary>
    /// Carries no data; read IsBusy after the event to get the new state.
    /// </summary>
    public delegate void BusyStatusChangedHandler(object sender, EventArgs args);

    /// <summary>
    /// Shared connection to one printer. Clients register with tokens through RequestConnection and
    /// ReleaseConnection, so registration runs extra steps for the first client, such as reading
    /// config and status, and release runs them for the last. Connect and Disconnect mark a single
    /// activity on the connection. ConnectionErrorState stays set until ResetErrorState is called,
    /// and AutoReconnect with isError true retries even when the error state would block a retry.
    /// </summary>
    public interface IConnectionManager : IConnectionStatusProvider
    {
        /// <summary>
        /// The MAC address of the connected printer.
        /// </summary>
        String Address { get; }

        /// <summary>
        /// Returns true, if the calls are dispatched.
        /// </summary>
        Boolean CanSendData { get; }

        /// <summary>
        /// Verifies that the connection is being busy.
        /// </summary>
        Boolean IsBusy { get; }

        /// <summary>
        /// Gives the current connection error state.
        /// </summary>
        ConnectionErrorState ConnectionErrorState { get; }

        /// <summary>
        /// Resets the <see cref="ConnectionErrorState"/> to <see cref="ConnectionErrorState.Clear"/>.
        /// </summary>
        void ResetErrorState();

        /// <summary>
        /// Notifies that the connection is being used.
        /// </summary>
        /// Represents a connection activity.
        void Connect();

        /// <summary>
        /// Disconnects the connection or releases the connection activity.
        /// </summary>
        /// Represents the connection activity.
        /// <param name="reconnect">True, if being reconnected after being released. <see cref="Connect" /> Not used yet.</param>
        void Disconnect(Boolean reconnect);

        /// <summary>
        /// Registeres the connection and drives several pre- and post-operations if it's
        /// the first connection. These operations are e.g. asking for the device's configuration and status.
        /// </summary>
        /// <param name="token">The connection token of the client.</param>
        void RequestConnection(IConnectionToken token);

        /// <summary>
        /// Unregisters a connection and drives several pre- and post-operations if it's
        /// the last connection. The printer will remain at <see cref="ConnectionState.Ready" /> state.
        /// </summary>
        /// <param name="token">The connection token of the client.</param>
        void ReleaseConnection(IConnectionToken token);

        /// <summary>
        /// Retries the connection due to e.g. failures. It will call <see cref="Disconnect(bool)" /> with true, if no error procudes, and <see cref="Connect" />.
        /// </summary>
        /// <param name="isError">If true, even lets the retry happen if the error state is disallowing a retry.</param>
        Task AutoReconnect(Boolean isError);

        /// <summary>
        /// Triggered on when the connection state changes.
        /// </summary>
        event ChangedConnectionStateHandler ChangedConnectionState;

        /// <summary>
        /// Triggered when the busy status changes. Is also triggererd if changing its state between <see cref="ConnectionError.NONE" /> and a <see cref="ConnectionError" />.
        /// </summary>
        event BusyStatusChangedHandler BusyStatusChanged;

        /// <summary>
        /// Triggered when the error state changes.
        /// </summary>
        event EventHandler<ErrorStateChangedArgs> ErrorStateChanged;
    }
}
