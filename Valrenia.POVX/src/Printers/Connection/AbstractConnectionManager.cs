/*
 * Shared base for printer connection managers that keeps connection status flags, counts
 * connection requests as tokens, and schedules automatic reconnects and disconnects. Callers
 * register interest with RequestConnection, which enables reconnection and calls ConnectToDevice.
 * ReleaseConnection removes a token and, once none remain, starts a background AutoDisconnect that
 * disconnects after the timeout unless a new request clears AllowAutodisconnect first. Reconnect
 * loops run through ReconnectUseAttempts, guarded so that only one runs at a time. Subclasses
 * supply the device-specific connect, disconnect, reconnect and events, and set the protected
 * status properties, whose setters log each new value.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading.Tasks;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Status;

namespace Valrenia.POVX.Printers.Connection
{
    public abstract class AbstractConnectionManager : IConnectionManager, IConnectionStatusProvider
    {
        /// <summary>
        /// Attempt budget for a reconnect started without an error; after a ConnectionError,
        /// StartAutoReconnectThreadAsync uses ErrorReconnectAttempts instead.
        /// </summary>
        public int AttemptsConnectionCount { get; } = 10;
        public int ErrorReconnectAttempts { get; } = 2;
        /// <summary>
        /// Seconds that AutoDisconnect waits, polling once per second, before it calls Disconnect.
        /// </summary>
        public int AutoDisconnectTimeout { get; protected set; } = 5; //sec
        public event EventHandler<ErrorStateChangedArgs> ErrorStateChanged;
        /// <summary>
        /// Window in milliseconds within which HasRecentBroadcastFromPrinter still counts the last
        /// broadcast as recent.
        /// </summary>
        protected int TimeOutAfterSuccessBroadcast = 40000; //ms

        /// <summary>
        /// adlocker wraps the flag updates made while adding or releasing tokens; arlocker makes
        /// the check-and-set of AutoReconnectRunning atomic, so two ReconnectUseAttempts calls
        /// cannot both start a loop.
        /// </summary>
        protected readonly object adlocker = new object();
        protected readonly object arlocker = new object();
        /// <summary>
        /// Active connection requests keyed by each token's Token string; a second request with the
        /// same key is ignored, and an empty dictionary triggers auto-disconnect.
        /// </summary>
        protected ConcurrentDictionary<string, IConnectionToken> tokens = new ConcurrentDictionary<string, IConnectionToken>();
        /// <summary>
        /// Compared against DateTime.UtcNow, so it must be stored as a UTC time.
        /// </summary>
        protected DateTime? lastSuccessfulBroadcastTime;

        #region IConnectionStatusProvider implementation

        /// <summary>
        /// The backing fields are volatile so that status reads on other threads see the latest
        /// write without taking a lock.
        /// </summary>
        private volatile bool isConnected = false;
        private volatile bool isBusy = false;
        private volatile bool canSendData = false;
        protected volatile bool AutoReconnectRunning = false;
        private volatile bool allowReconnect = false;
        private volatile bool allowAutoDisconnect = false;

        /// <summary>
        /// Gates reconnection: Connect and RequestConnection set it, ResetAutoconnect clears it,
        /// and IsStopReconnect and ResetErrorState read it.
        /// </summary>
        protected bool AllowReconnect
        {
            get { return allowReconnect; }
            set
            {
                PLog.VT($"AllowReconnect=>{value}");
                allowReconnect = value;
            }
        }

        /// <summary>
        /// Set when the last token is released; RequestConnection clears it, which makes a waiting
        /// AutoDisconnect stop at its next one-second check.
        /// </summary>
        protected bool AllowAutodisconnect
        {
            get { return allowAutoDisconnect; }
            set
            {
                PLog.VT($"AllowAutodisconnect=>{value}");
                allowAutoDisconnect = value;
            }
        }

        public long LastConnectedTimestamp { get; private set; } = 0L;

        public bool IsConnected
        {
            get { return isConnected; }
            protected set
            {
                PLog.VT($"IsConnected=>{value}");
                // The timestamp is refreshed on every write except false over false, so both
                // connecting and losing a connection record the moment; writing true again also
                // refreshes it.
                if (isConnected || value)
                {
                    LastConnectedTimestamp = new TimestampGenerator().GetUtcTimestampMs();
                }

                isConnected = value;
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            protected set
            {
                PLog.VT($"IsBusy=>{value}");
                isBusy = value;
            }
        }

        public bool CanSendData
        {
            get { return canSendData; }
            protected set
            {
                PLog.VT($"CanSendData=>{value}");
                canSendData = value;
            }
        }

        protected volatile ConnectionError lastConnectionError = null;

        private volatile ConnectionErrorState connectionErrorState = null;

        /// <summary>
        /// The setter raises ErrorStateChanged on every assignment, including the null set by
        /// ResetErrorState and repeats of the same state.
        /// </summary>
        public ConnectionErrorState ConnectionErrorState
        {
            get { return connectionErrorState; }
            protected set
            {
                connectionErrorState = value;
                ErrorStateChanged?.Invoke(this, new ErrorStateChangedArgs(value));
            }
        }

        public string ErrorMessage { get; protected set; }

        #endregion

        #region IConnectionManager implementation

        public abstract string Address { get; }
        public abstract void Disconnect(bool reconnect = false);
        public abstract Task AutoReconnect(bool isError);
        protected abstract void ConnectToDevice();

        public virtual void Connect()
        {
            PLog.VTM();
            // Reconnection is enabled first, so after this call IsStopReconnect will not end a
            // reconnect loop because of that flag.
            this.AllowReconnect = true;
            this.ConnectToDevice();
        }

        /// <summary>
        /// Метод, сбрасывающий настройку автоматического переподключения к принтеру
        /// Как правило, метод расчитан на выход из приложения, чтоб случайно никуда не коннектилось
        /// Работает неправильно, если есть создатели, которым принтер нужен (сначала нужен сброс токенов и вообще все они должны быть сброшены, а не только те, что имеются в наличии в данный момент)
        /// </summary>
        public void ResetAutoconnect()
        {
            PLog.VTM();
            this.AllowReconnect = false;
        }

        protected bool IsStopReconnect()
        {
            // A reconnect loop stops as soon as the device is connected or busy, or reconnection
            // has been disabled.
            return this.IsConnected || this.IsBusy || !this.AllowReconnect;
        }

        public void RequestConnection(IConnectionToken token)
        {
            PLog.VTM(token?.ToString() ?? "");
            // The token must not be null: only the log call tolerates null, while token.Token is
            // read directly. Only the first add of a key clears any pending auto-disconnect and
            // calls ConnectToDevice; a duplicate is only logged.
            if (this.tokens.TryAdd(token.Token, token))
            {
                lock (adlocker)
                {
                    this.AllowReconnect = true;
                    this.AllowAutodisconnect = false;
                }

                this.ConnectToDevice();
                SaveToLog("Add token to connectionManager", token);
            }
            else
            {
                PLog.VTM($"Token already added: {token}");
            }
        }

        public void ReleaseConnection(IConnectionToken token)
        {
            PLog.VTM(token?.ToString() ?? "");
            if (this.tokens.TryRemove(token.Token, out _))
            {
                SaveToLog("Remove token to connectionManager", token);
            }

            // The count is checked even when the token was not found, so releasing an unknown
            // token while none are held still starts an auto-disconnect.
            if (this.tokens.Count == 0)
            {
                lock (adlocker)
                {
                    this.AllowAutodisconnect = true;
                }

                // Auto-disconnect runs on the thread pool and is not awaited, so ReleaseConnection
                // returns at once.
                Task.Run(async () =>
                {
                    PLog.VTM("AutoDisconnect()");
                    await AutoDisconnect();
                });
            }
        }

        public int TokensCount
        {
            get { return this.tokens.Count; }
        }

        public void ResetErrorState()
        {
            // Clearing the state raises ErrorStateChanged with null; a new connection attempt
            // follows only if reconnection is still allowed.
            this.ConnectionErrorState = null;
            if (AllowReconnect)
            {
                ConnectToDevice();
            }
        }

        #endregion

        #region Autoreconnect

        protected async Task ReconnectUseAttempts(int totalAttempts)
        {
            PLog.VTM("totalAttempts=" + totalAttempts);
            int attemptsUsed = 0;
            // Check-and-set under arlocker: a second concurrent call returns here without touching
            // the flag.
            lock (arlocker)
            {
                if (this.AutoReconnectRunning)
                {
                    PLog.VTM("Duplicate auto-reconnect attempt, aborting.");
                    return;
                }

                this.AutoReconnectRunning = true;
            }

            try
            {
                SaveToLog("begin auto-reconnect use attempts");
                if (this.AllowReconnect)
                {
                    // Each round checks the stop condition, calls Connect, then waits one second.
                    // Example: totalAttempts=2 with a device that never connects gives two Connect
                    // calls, about two seconds of waiting, then OnReconnectAttemptsSpent.
                    while (attemptsUsed < totalAttempts)
                    {
                        try
                        {
                            if (IsStopReconnect())
                            {
                                // Returning here skips OnReconnectAttemptsSpent, but the finally
                                // block still clears AutoReconnectRunning.
                                SaveToLog("auto-reconnect has stopped");
                                return;
                            }

                            Connect();
                        }
                        catch (Exception ex)
                        {
                            // A failing Connect does not end the loop; its message becomes an
                            // UnknownError state, which raises ErrorStateChanged, and the next
                            // round still runs.
                            SaveToLog("auto-reconnect error: " + ex.Message);
                            this.ConnectionErrorState = new ConnectionErrorState(
                                ConnectionErrorState.UnknownError,
                                ex.Message);
                        }

                        await Task.Delay(1000);
                        attemptsUsed++;
                        SaveToLog($"auto-reconnect use attempts: [{attemptsUsed}]");
                    }

                    // Reached only when every attempt was used without meeting a stop condition,
                    // and never when AllowReconnect was false at the start.
                    OnReconnectAttemptsSpent();
                }
            }
            catch (Exception exc)
            {
                SaveToLog("begin auto-reconnect use attempts error: " + exc.Message);
            }
            finally
            {
                lock (arlocker)
                {
                    // Cleared in finally, so early returns and exceptions still allow a later
                    // reconnect loop to start.
                    this.AutoReconnectRunning = false;
                }
            }
        }

        /// <summary>
        /// Empty hook that subclasses can override to react when the attempt budget runs out.
        /// </summary>
        protected virtual void OnReconnectAttemptsSpent()
        {
        }

        /// <summary>
        /// Runs the reconnect attempts on a worker thread: the error budget after a connection
        /// error, otherwise the normal attempt count.
        /// </summary>
        protected Task StartAutoReconnectThreadAsync(ConnectionError error)
        {
            // Task.Run with an async delegate returns a task that completes when the reconnect
            // loop finishes, not when it first awaits.
            return Task.Run(() => ReconnectUseAttempts(error != null ? ErrorReconnectAttempts : AttemptsConnectionCount));
        }

        #endregion

        /// <summary>
        /// False when no broadcast was recorded; otherwise true while the elapsed time is at most
        /// TimeOutAfterSuccessBroadcast, which is 40000 ms unless a subclass changes it.
        /// </summary>
        protected bool HasRecentBroadcastFromPrinter => lastSuccessfulBroadcastTime != null
                                                        && (DateTime.UtcNow - lastSuccessfulBroadcastTime)
                                                        .Value.TotalMilliseconds <= TimeOutAfterSuccessBroadcast;

        public abstract event ChangedConnectionStateHandler ChangedConnectionState;
        public abstract event BusyStatusChangedHandler BusyStatusChanged;

        protected async Task AutoDisconnect()
        {
            int seconds = 0;
            SaveToLog("begin auto-disconnect");
            // The loop runs while seconds <= AutoDisconnectTimeout, so with the default of 5 it
            // sleeps six times, about six seconds, before disconnecting. Clearing
            // AllowAutodisconnect meanwhile ends it at the next check without a disconnect.
            while (seconds <= this.AutoDisconnectTimeout)
            {
                if (!this.AllowAutodisconnect)
                {
                    break;
                }

                await Task.Delay(1000);
                seconds++;
            }
            // disconnect if not aborted
            if (this.AllowAutodisconnect && seconds >= this.AutoDisconnectTimeout)
            {
                Disconnect();
                SaveToLog("end auto-disconnect: disconnected");
            }

            // Reset in every case, so a finished or aborted wait leaves no pending auto-disconnect
            // flag.
            this.AllowAutodisconnect = false;
        }

        private void SaveToLog(string message, IConnectionToken token = null)
        {
            // Each message goes to both the verbose trace and the application debug log; when a
            // token is given, its key and its creator's type name are appended.
            var log = new StringBuilder(message);
            if (token != null)
            {
                log.Append(" Token: " + token.Token + " CreatorClass: " + token.Creator?.GetType()?.Name);
            }

            PLog.VT(log.ToString());
            AppLogsManager.Logger.Debug(log.ToString());
        }
    }

    /// <summary>
    /// The error-message constructor always reports CanSendData as false.
    /// </summary>
    public class ChangedConnectionStateEventArgs : EventArgs
    {
        public ChangedConnectionStateEventArgs(bool connected, bool canSendData)
        {
            this.IsConnected = connected;
            this.CanSendData = canSendData;
        }

        public ChangedConnectionStateEventArgs(bool connected, string errorMessage)
            : this(connected, false)
        {
            this.ErrorMessage = errorMessage;
        }

        public bool IsConnected { get; }
        public bool CanSendData { get; }
        public string ErrorMessage { get; }
    }

    public class ConnectedEventArgs : EventArgs
    {
        public bool IsConnected { get; }
        public bool IsConnectionStateChanging { get; }
        public bool CanSendData { get; }
        public ConnectionError Error { get; }

        /// <summary>
        /// Each instance writes its ToString to the verbose log when it is constructed.
        /// </summary>
        public ConnectedEventArgs(bool isConnected, bool isConnectionStateChanging, bool canSendData,
            ConnectionError error)
        {
            this.IsConnected = isConnected;
            this.IsConnectionStateChanging = isConnectionStateChanging;
            this.CanSendData = canSendData;
            this.Error = error;
            PLog.VTM(ToString() ?? "");
        }

        public override string ToString()
        {
            // Example: connected, not changing, able to send and no error gives
            // "ConnectedEventArgs[connected, state not changing, can send data]"; when CanSendData
            // is false the text reads "cannot send data".
            var disconnected = IsConnected ? "" : "dis";
            var changingState = IsConnectionStateChanging ? "" : "not ";
            var canSendData = CanSendData ? "" : "not";
            var isError = Error != null ? ", error=" + Error : "";
            return "ConnectedEventArgs[" + disconnected + "connected, state " + changingState + "changing, can" +
                   canSendData + " send data" + isError + "]";
        }
    }

    /// <summary>
    /// Pairs a device address with a cause; ToString renders them as the address, a colon, then the
    /// cause.
    /// </summary>
    public class ConnectionError
    {
        public ConnectionError(string address, string cause)
        {
            this.Address = address;
            this.Cause = cause;
        }

        public string Address { get; }
        public string Cause { get; }

        public override string ToString()
        {
            return this.Address + ": " + this.Cause;
        }
    }

    public class ConnectionErrorState
    {
        /// <summary>
        /// Error ids for ConnectionErrorState; ReconnectUseAttempts uses UnknownError for
        /// exceptions thrown by Connect.
        /// </summary>
        public const string TooManyConnectionErrors = "TooManyConnectionErrors";
        public const string HandshakeFailed = "HandshakeFailed";
        public const string UnknownError = "UnknownError";

        public ConnectionErrorState(string errorId, string message)
        {
            ErrorId = errorId;
            Message = message;
        }

        public string ErrorId { get; }
        public string Message { get; }
    }

    public sealed class ErrorStateChangedArgs : EventArgs
    {
        public ErrorStateChangedArgs(ConnectionErrorState errorState)
        {
            // ErrorState is null when the error state was reset.
            ErrorState = errorState;
        }

        public ConnectionErrorState ErrorState { get; }
    }
}
