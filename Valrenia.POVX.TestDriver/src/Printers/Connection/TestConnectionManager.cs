using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Connection;
using System;
using System.Threading.Tasks;

namespace Valrenia.POVX.TestDriver.Printers.Connection
{
    /// <summary>
    /// This class is used for manage the connection with simulator Driver.
    /// This class doesn't use message,and it's just simulated the connection states 
    /// for simulator printer.
    /// </summary>
    public class TestConnectionManager : AbstractConnectionManager
    {
        public override event ChangedConnectionStateHandler ChangedConnectionState;
 
        public override event BusyStatusChangedHandler BusyStatusChanged;
        private bool _prevConnectionState = false;
        private IPrinter _printer;
        public TestConnectionManager(IPrinter printer) : base()
        {
            this._printer = printer;
        }
        public override string Address
        {
            get { return this._printer.Address; }
        }
        /// <summary>
        /// Disconnect and clean current token list.
        /// </summary>
        public override void Disconnect(bool reconnect = false)
        {
            // Tokens are cleared before the state event fires, so listeners see an empty token
            // list.
            this.tokens.Clear();
            IsConnected = false;
            ChangedConnectionState?.Invoke(this, new ChangedConnectionStateEventArgs(false, false));

            // Defaults to false, so a plain Disconnect also stops any later AutoReconnect from
            // retrying.
            this.AllowReconnect = reconnect;
        }

        public void InvokeBusyStatusChanged(object sender, EventArgs args)
        {
            BusyStatusChanged?.Invoke(sender, args);
        }
        /// <summary>
        /// Simulate a connection to the device after a short delay
        /// </summary>
        protected override void ConnectToDevice()
        {
            if (!IsConnected)
            {
                // When busy, the request is ignored instead of queued, so the caller has to retry.
                if (!IsBusy)
                {
                    // Fire-and-forget: ConnectToDevice returns at once and state changes about 500
                    // ms later on a pool thread.
                    Task.Run(async () =>
                    {
                        await Task.Delay(500);
                        IsConnected = true;
                        CanSendData = true;
                        ChangedConnectionState?.Invoke(this, new ChangedConnectionStateEventArgs(true, true));
                    });
                }
            }
        }

        public override async Task AutoReconnect(bool isError)
        {
            var attemptsUsed = 0;
            if (AllowReconnect)
            {
                while (attemptsUsed < AttemptsConnectionCount)
                {
                    try
                    {
                        if (IsStopReconnect())
                            break;

                        // Only the fourth attempt (index 3) connects, which makes reconnects take
                        // about three seconds; if AttemptsConnectionCount is 3 or less, this never
                        // runs.
                        if (attemptsUsed == 3)
                            Connect();
                    }
                    catch (Exception ex)
                    {
                        PLog.V(ex.Message);
                        ConnectionErrorState = new ConnectionErrorState("UnknownError", ex.Message);
                    }
                    // Each attempt waits one second, stop checks included, so the loop runs about
                    // AttemptsConnectionCount seconds at most.
                    await Task.Delay(1000);
                    attemptsUsed++;
                }
            }
        }

        /// <summary>
        /// Not used in production code, added for test drive purposes only
        /// </summary>
        public void SimulateLossOfConnection()
        {
            Disconnect();
            // Set after Disconnect, because Disconnect() resets AllowReconnect to false.
            AllowReconnect = true;
            Task.Run(async () => { await AutoReconnect(false); });
        }
    }
}
