/*
 * Reports a connection that is always up, never busy, error-free and able to send, whatever is
 * called on it. Connect, Disconnect, token requests and releases, and error resets do nothing, and
 * AutoReconnect returns an already completed task. The connection, busy and error events are
 * declared, but no code in this class raises them.
 */
using System;
using System.Threading.Tasks;
using Valrenia.POVX.Printers.Status;

namespace Valrenia.POVX.Printers.Connection
{
    public class AlwaysConnectedConnectionManager : IConnectionManager, IConnectionStatusProvider
    {
        public bool IsConnected => true;
        /// <summary>
        /// A new timestamp is generated on every read, so this yields the current UTC time in
        /// milliseconds rather than a stored moment of connection.
        /// </summary>
        public long LastConnectedTimestamp => new TimestampGenerator().GetUtcTimestampMs();
        public bool IsBusy => false;
        public bool CanSendData => true;

        public event ChangedConnectionStateHandler ChangedConnectionState;
        public event BusyStatusChangedHandler BusyStatusChanged;

        public string Address { get; }
        public ConnectionErrorState ConnectionErrorState => null;

        public event EventHandler<ErrorStateChangedArgs> ErrorStateChanged;

        public AlwaysConnectedConnectionManager(string address)
        {
            Address = address;
        }

        public Task AutoReconnect(bool isError)
        {
            return Task.CompletedTask;
        }

        public void Connect()
        {
        }

        public void Disconnect(bool reconnect)
        {
        }

        public void ReleaseConnection(IConnectionToken token)
        {
        }

        public void RequestConnection(IConnectionToken token)
        {
        }

        public void ResetErrorState()
        {
        }
    }
}
