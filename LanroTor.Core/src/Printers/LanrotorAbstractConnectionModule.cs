using System;
using System.Text;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Connection;
using System.Threading.Tasks;
using LanroTor.Core.Commands;

using System.Threading;
using LanroTor.Core.Utils;
using Valrenia.POVX.Logs;
using LanroTor.Core.Printers.Responses;

namespace LanroTor.Core.Printers
{
    /// <summary>
    /// Abstract module to handle Printer Connection.
    /// </summary>
    public abstract class LanrotorAbstractConnectionModule
    {
        public event EventHandler<ConnectedEventArgs> ConnectionStatusChanged;
        public event EventHandler BusyStatusChanged;

        public EventHandler ConnectedCallback;
        public EventHandler DisconnectedCallback;
        public CancellationTokenSource Cts { get; set; }
        public IPrinterCallback PrinterCallback { get; set; }
        private static int _connModuleCounter = 0;
        /// <summary>
        /// Gets or sets the size of the maximum transmission unit.
        /// </summary>
        /// <value>
        /// The size of the Maximum transmission unit.
        /// </value>
        public int MTU { get; protected set; }

        /// <summary>
        /// Each instance takes a unique, increasing number from the shared static counter.
        /// Interlocked keeps the numbers distinct when instances are built on several threads.
        /// </summary>
        protected readonly string LogId = BuildLogId();
        protected LanrotorAbstractConnectionModule() { }

        public CancellationToken Token { get; internal set; }

        static string BuildLogId()
        {
            return "BLE[" + Interlocked.Increment(ref _connModuleCounter) + "]";
        }

        /// <summary>
        /// Gets the address.
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        public abstract string Address { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is connected; otherwise, <c>false</c>.
        /// </value>
        public abstract bool IsConnected { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is connection action currently in progress.
        /// Returns true when *initiating* Connection, *waiting* for connection and *anything* disconnection related.
        /// Only false when we have a succesful connection or none at all.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is connection state changing; otherwise, <c>false</c>.
        /// </value>
        public abstract bool IsConnectionStateChanging { get; }

        /// <summary>
        /// Gets a value indicating whether this instance can send data.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can send data; otherwise, <c>false</c>.
        /// </value>
        public abstract bool CanSendData { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is busy sending a command.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is busy; otherwise, <c>false</c>.
        /// </value>
        public abstract bool IsBusy { get; }

        /// <summary>
        /// Starts the connection process asynchronously. Only one attempt is made to connect, 
        /// no automatic retries are performed in case of failure. 
        /// This method returns immediatly, no polling on the result of the connection needed.
        /// After finish callback will be called.
        /// </summary>
        public abstract void StartConnect();

        public abstract void DisConnect();

        public abstract bool LastCommandWasHandshake { get; }

        /// <summary>
        /// Sends the command asynchronous.
        /// </summary>
        /// <param name="command">The command.</param>
        public abstract Task<LanroTorResponse> SendCommandAsync(AbstractCommand command);

        /// <summary>
        /// Sends the parameter command async.
        /// </summary>
        /// <param name="command">The command.</param>
        public abstract Task<LanroTorResponse> SendParameterCommandAsync(ParameterizedCommand command, bool isHandshake = false);
        public abstract Task<LanroTorResponse> SendFWPackageAsync(AbstractCommand command);

        protected void OnConnected()
        {
            OnConnectionStatusChanged(null);
        }

        protected void OnDisConnected(ConnectionError error)
        {
            OnConnectionStatusChanged(error);
        }

        /// <summary>
        /// A null error marks a connect event, and a non-null error marks a disconnect. The state
        /// is read from the abstract properties at the moment the event is raised.
        /// </summary>
        protected void OnConnectionStatusChanged(ConnectionError error)
        {
            ConnectedEventArgs e = new ConnectedEventArgs(IsConnected, IsConnectionStateChanging, CanSendData, error);
            PLog.VTM(e.ToString());
            ConnectionStatusChanged?.Invoke(this, e);
        }

        protected void OnBusyStatusChanged()
        {
            BusyStatusChanged?.Invoke(this, null);
        }
        /// <summary>
        /// Command timeout in milliseconds, defaulting to BLE_COMMAND_TIMEOUT_SPAN. DS, DH and C on
        /// consecutive material use the short timeout, and the ManualXTCommand type uses the manual
        /// cut timeout.
        /// </summary>
        protected int GetTimeoutValue(AbstractCommand command)
        {
            //set default value
            int result = Global.BLE_COMMAND_TIMEOUT_SPAN;

            //Get Millisecond corresponding to the command
            switch (command.Name)
            {
                case "DS":
                case "DH":
                case "C":
                    if (command.LabelTypeUsed == MaterialTypeEnum.Consecutive)
                    {
                        result = Global.BLE_COMMAND_TIMEOUT_SPAN_SHORT;
                        PLog.VT("Short timeout :" + result + "ms,Command name is:" + command.Name);
                    }
                    break;
                /*
                 * Workaround as we manual cut when reach "Device End Character" 
                 * and need wait for the response till the printer returns.
                */
                case "XT":
                    // Compares simple type names, so a subclass of ManualXTCommand gets the
                    // default timeout.
                    if (command.GetType().Name.Equals(typeof(ManualXTCommand).Name))
                    {
                        result = Global.BLE_MANUAL_CUT_TIMEOUT;
                        PLog.VT("Manual Cut timeout :" + result + "ms,Command name is:" + command.Name);
                    }
                    break;
                case "SG":
                    // An SG command must be a ParameterizedCommand whose data is SGParameterData.
                    // Anything else throws here.
                    var sgCommand = (ParameterizedCommand)command;
                    byte[] heightBytes = ((SGParameterData)sgCommand.ParameterData).H;
                    string heightText = Encoding.UTF8.GetString(heightBytes);
                    int currentColumns = 0;
                    // A height that fails to parse counts as 0 columns.
                    int.TryParse(heightText, out currentColumns);
                    int leftColumnsLastSG = ((SGParameterData)sgCommand.ParameterData).LeftColumnsLastSG;
                    PLog.VT("Left Columns Last SG:" + leftColumnsLastSG + ", Current Columns:" + currentColumns);
                    // Seconds are ceil((current + leftover columns) / 8 / 7), with a floor of 2000
                    // ms. Example: 1000 + 120 columns is 1120 / 56 = 20, giving 20000 ms. 56
                    // columns gives 1 s, which is raised to 2000 ms.
                    result = (int)Math.Ceiling(1d * (currentColumns + leftColumnsLastSG) / Global.MM_DOT_UNIT / Global.BLE_PRINT_SPEED);
                    if (result == 0)
                    {
                        result = 1;
                    }
                    result *= 1000;
                    if (result < 2000)
                    {
                        result = 2000;
                    }
                    PLog.VT("Timeout is " + result + "ms");
                    break;
                default:
                    break;
            }

            return result;
        }
    }
}
