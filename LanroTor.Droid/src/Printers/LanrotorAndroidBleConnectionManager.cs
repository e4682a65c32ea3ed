/*
 * Keeps a printer's Bluetooth LE link up by wrapping one LanrotorAndroidBleModule and turning its
 * events into connection-manager state and events. Connecting goes through the module's
 * StartConnect, and a connected callback then runs a "WO" handshake on the thread pool. Module
 * status changes update IsConnected, CanSendData and the last error, and are forwarded to
 * listeners only when one of the two flags actually changes. A connected-to-disconnected
 * transition starts AutoReconnect. Scanner advertisements record when the printer was last seen
 * connectable, and that time decides what AutoReconnect passes on.
 */
using System;
using System.Threading.Tasks;
using Android.Bluetooth;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Connection;
using LanroTor.Core.Commands;
using LanroTor.Core.Printers;
using LanroTor.Core.Printers.BleAd;

namespace LanroTor.Droid.Printers
{
    /// <summary>
    /// Manages bluetooth connection
    /// </summary>
    public class LanrotorAndroidBleConnectionManager : AbstractConnectionManager
    {
        private readonly LanrotorAndroidBleModule _connModule;
        /// <summary>
        /// Starts false, so the first report of a live link counts as a change and reaches
        /// listeners.
        /// </summary>
        private volatile bool _prevConnectionState;
        private volatile bool _prevSendDataState;
        private volatile bool _reconnectedByBroadcast; 

        public LanrotorAndroidBleConnectionManager(LanrotorAndroidBleModule connModule)
        {
            // Address is fixed at construction from the module's device and never follows later
            // device changes.
            Address = connModule.Device.Address;

            _connModule = connModule;
            _prevConnectionState = false;

            // Subscribing here, before any connect, means the first module status change is
            // already mirrored.
            _connModule.ConnectionStatusChanged += OnConnectionStatusChanged;
            _connModule.BusyStatusChanged += OnBusyStatusChanged;
        }

        public override event ChangedConnectionStateHandler ChangedConnectionState;

        public override event BusyStatusChangedHandler BusyStatusChanged;

        public override string Address { get; }

        public override void Disconnect(bool reconnect = false)
        {
            PLog.VTM("reconnect=" + reconnect);
            tokens.Clear();
            // Set before the module disconnects, so any reconnect triggered by the resulting
            // status change sees the new value; a plain Disconnect() therefore stops reconnecting.
            AllowReconnect = reconnect;

            _connModule.DisConnect();
        }

        protected override void ConnectToDevice()
        {
            PLog.VTM($"IsConnected={IsConnected} / IsBusy={IsBusy}");
            if (!IsConnected && !IsBusy)
            {
                // A callback already set, such as the printer's own connect with its firmware
                // handshake, is kept, so one handler runs the handshake once notifications are
                // enabled.
                _connModule.ConnectedCallback ??= (sender, e) =>
                {
                    // Runs off the module's callback so the setup path returns at once; the 400 ms
                    // pause comes before the handshake is sent.
                    Task.Run(async () =>
                    {
                        PLog.VTM("VABCM.ConnectedCallback: Going for handshake...");

                        await Task.Delay(400);

                        bool success = await HandShakeAsync();
                        if (!success)
                        {
                            ConnectionErrorState = new ConnectionErrorState("HandshakeFailed", "HandShake failed");
                            PLog.VTM("VABCM.ConnectedCallback: HandShake failed");
                        }
                    });
                };

                _connModule.StartConnect();
            }
        }

        private async Task<bool> HandShakeAsync()
        {
            // Success means any reply arrived; a send that times out yields null, so the result is
            // false and the error state is set.
            return (await new ParameterizedCommand("WO", new WOParameterData(0, 2), true).ExecuteAsync(_connModule)) != null;
        }

        /// <summary>
        /// Mirrors the module's state. Listeners hear only a change of connected or can-send-data;
        /// a link that goes down hands over to AutoReconnect, which acts only while reconnecting
        /// is allowed.
        /// </summary>
        private void OnConnectionStatusChanged(object sender, ConnectedEventArgs e)
        {
            PLog.VTM(e.ToString());
            IsConnected = e.IsConnected;
            CanSendData = e.CanSendData;
            lastConnectionError = e.Error;

            // The old value is captured before being overwritten, so the down-transition test
            // below compares against the previous state.
            bool wasConnected = _prevConnectionState;
            if (wasConnected != e.IsConnected || _prevSendDataState != e.CanSendData)
            {
                _prevConnectionState = e.IsConnected;
                _prevSendDataState = e.CanSendData;
                ChangedConnectionState?.Invoke(this, new ChangedConnectionStateEventArgs(e.IsConnected, e.CanSendData));

                if (wasConnected && !e.IsConnected)
                {
                    // Runs on the thread pool so this handler does not wait on reconnect work.
                    Task.Run(() => AutoReconnect(e.Error != null));
                }
            }
        }

        private void OnBusyStatusChanged(object sender, EventArgs args)
        {
            PLog.VTM("");
            IsBusy = _connModule.IsBusy;
            // Only a transition to busy is forwarded; going idle updates IsBusy without raising
            // the event.
            if (_connModule.IsBusy)
            {
                BusyStatusChanged?.Invoke(sender, args);
            }
        }

        public override async Task AutoReconnect(bool isError)
        {
            PLog.VTM("isError=" + isError);
            //clear busy status
            IsBusy = false;
            if (AllowReconnect)
            {
                // For example, a connectable advertisement seen 4 s ago passes the last error on,
                // while one seen 12 s ago or never passes null.
                if ((lastSuccessfulBroadcastTime == null) ||
                    ((DateTime.UtcNow - lastSuccessfulBroadcastTime.Value.ToUniversalTime()).TotalSeconds > 10))
                {
                     await StartAutoReconnectThreadAsync(null);
                }
                else
                {
                    await StartAutoReconnectThreadAsync(lastConnectionError);
                }
            }
        }

        /// <summary>
        /// Fed by the scanner; a connectable advertisement stamps the time and starts an
        /// attempt-limited reconnect unless AutoReconnect is already running.
        /// </summary>
        protected async void BleScannerResultHandler(object sender, AdCustomData scanResult)
        {
            PLog.VTM($"scanResult.IsConnectable={scanResult.IsConnectable}");
            if (scanResult.IsConnectable)
            {
                lastSuccessfulBroadcastTime = DateTime.UtcNow;
                if (!AutoReconnectRunning)
                {
                    PLog.VTM($"{Address}: printer is connectable, attempting reconnect");

                    await Task.Run(async () =>
                    {
                        // The attempt budget depends on whether the last disconnect carried an
                        // error.
                        await ReconnectUseAttempts(lastConnectionError != null ? ErrorReconnectAttempts : AttemptsConnectionCount);
                    }).ConfigureAwait(false);
                }
            }
            else
            {
                // Clearing the stamp makes the next AutoReconnect pass null as the error.
                lastSuccessfulBroadcastTime = null;
            }
        }

        protected override void OnReconnectAttemptsSpent()
        {
            // Attempts that ran out without a recorded error leave the error state untouched.
            if (lastConnectionError != null)
            {
                ConnectionErrorState = new ConnectionErrorState("TooManyConnectionErrors", "Too many errors during connection to printer: " + lastConnectionError.Cause);
            }
        }
    }
}
