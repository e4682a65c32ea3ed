/*
 * Drives an Android GATT connection to one printer and runs request/response commands over it.
 * StartConnect calls ConnectGatt with the nested callback. On Connected the callback discovers
 * services, looks up the write and notify characteristics and arms a short timer; the timer
 * enables notifications, builds the BleConnection and hands it to the module, which then invokes
 * ConnectedCallback. All three send methods share one semaphore. Each one resets an async event,
 * writes its bytes and waits for the notification handler to store _response and set the event, or
 * for a timeout. The connection field is guarded by _connLock, and CanSendData is true exactly
 * while it is non-null.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Connection;
using LanroTor.Core.Commands;
using LanroTor.Core.Firmware;
using LanroTor.Core.Printers;
using LanroTor.Core.Printers.BleAd;
using LanroTor.Core.Utils;

namespace LanroTor.Droid.Printers
{
    public class LanrotorAndroidBleModule : LanrotorAbstractConnectionModule
    {
        /// <summary>
        /// Holds the most recent notification; it is written on the Bluetooth callback thread and
        /// read by the sender after its wait.
        /// </summary>
        private volatile LanroTorResponse _response;
        private volatile ProfileState connectedState;

        /// <summary>
        /// Set when a Connecting or Connected state arrives and cleared only in
        /// OnConnectionCompleted.
        /// </summary>
        private volatile bool isConnectChanging;
        /// <summary>
        /// Non-null only between OnConnectionCompleted and a disconnect; every read and write of it
        /// happens under _connLock.
        /// </summary>
        private BleConnection connection;
        private volatile bool isBusy;
        private volatile bool wasLastCommandHandshake;

        private readonly string address;

        /// <summary>
        /// The in-flight handshake, shared by concurrent handshake callers and guarded by
        /// _handshakeLock.
        /// </summary>
        private Task<LanroTorResponse> handshakeTask;

        /// <summary>
        /// Reset before each command's write and set by OnCharacteristicChanged when a notification
        /// arrives.
        /// </summary>
        private AsyncManualResetEvent _eventWaitHandle = new AsyncManualResetEvent();
        /// <summary>
        /// One callback instance serves every connect attempt; SetBleMoudle binds it to this module
        /// before ConnectGatt.
        /// </summary>
        private readonly LanrotorAndroidBleModuleCallback callback = new LanrotorAndroidBleModuleCallback();
        /// <summary>
        /// A count of one lets only one command be on the link at a time, so a notification can be
        /// paired with the command waiting for it.
        /// </summary>
        private readonly SemaphoreSlim bleSemaphore = new SemaphoreSlim(1, 1);
        private readonly object _connLock = new object();

        private ProfileState ConnectedState
        {
            get 
            { 
                return connectedState;
            }
            set
            {               
                PLog.VT($"ConnectedState:{connectedState}=>{value}");
                connectedState = value;
            }
        }

        public LanrotorAndroidBleScanner AdScanner { get; set; }

        public BluetoothDevice Device { get; }

        public override string Address
        {
            get { return address; }
        }

        public override bool IsConnected
        {
            get
            {
                return ConnectedState == ProfileState.Connected;
            }
        }

        public override bool IsConnectionStateChanging
        {
            get
            { 
                return isConnectChanging;
            }   
        }

        public override bool CanSendData
        {
            get
            {
                lock (_connLock)
                {
                    return connection != null;
                }
            }
        }

        public override bool IsBusy
        {
            get
            {
                return isBusy;
            }
        }

        public override bool LastCommandWasHandshake
        {
            get { return wasLastCommandHandshake; }
        }

        public LanrotorAndroidBleModule(string address)
        {
            PLog.VTM($"{LogId}: {address}");

            this.address = address;

            BluetoothManager manager = (BluetoothManager)Application.Context.GetSystemService(Android.Content.Context.BluetoothService);
            Device = manager.Adapter.GetRemoteDevice(address);

            // Starts at 20 bytes per write, the payload of the default 23-byte ATT MTU minus its
            // 3-byte header, until OnMtuChanged raises it.
            MTU = 20;
        }

        public LanrotorAndroidBleModule(BluetoothDevice device)
        {
            PLog.VTM($"{LogId}: d={device?.Address}");

            Device = device;
            // device.Address is dereferenced here, so a null device throws despite the null-safe
            // log above.
            address = device.Address;

            MTU = 20;
        }

        private void Reset()
        {
        }

        public override void StartConnect()
        {
            PLog.VTM(LogId);

            // Disconnecting and Disconnected states fall through to a new attempt; the other two
            // states return early.
            if (ConnectedState == ProfileState.Connected || ConnectedState == ProfileState.Connecting)
            {
                PLog.VTM($"{LogId}: Already {ConnectedState}, skipping connection.");
                return;
            }

            if (Device == null)
            {
                PLog.VTM(LogId + ": ERROR! Device is null, unable to establish connection.");
                return;
            }

            // Busy stays set through the whole connect and is cleared by OnConnectionCompleted,
            // OnDisConnected or DisConnect.
            SetBusyStatus(true);

            PLog.VTM($"{LogId}: connectedState={ConnectedState}, initiating new connection.");
            ConnectedState = ProfileState.Connecting;
            // autoConnect is false, so this is a direct LE connect; every result arrives through
            // the callback's overrides.
            Device.ConnectGatt(Application.Context, false, callback.SetBleMoudle(this), BluetoothTransports.Le);
        }

        public override void DisConnect()
        {
            PLog.VTM(LogId);

            // The lock keeps a sender from writing between its null check and this close.
            lock (_connLock)
            {
                connection?.Close();
                connection = null;
                PLog.VTM(LogId + ": Connection released");
            }  

            // With no gatt given, this drops any pending notification setup, so a timer cannot
            // publish a connection after this call.
            callback.StopNotificationTimer();
 
            ConnectedState = ProfileState.Disconnected;
            OnConnectionStatusChanged(null);

            SetBusyStatus(false);
        }

        public override async Task<LanroTorResponse> SendCommandAsync(AbstractCommand command)
        {
            PLog.VTM($"{LogId}Waiting for BLESemaphore...");
            // Acquired before the try, so the finally block releases only a semaphore that was
            // actually taken.
            await bleSemaphore.WaitAsync();

            try
            {
                PLog.VTM($"{LogId}Entered BLESemaphore");
                SetBusyStatus(true);

                // Clearing the reply and resetting the event before the write keeps an earlier
                // notification from being taken as this command's answer.
                _response = null;
                wasLastCommandHandshake = false;

                _eventWaitHandle.Reset();

                lock (_connLock)
                {
                    if (connection == null)
                    {
                        // Thrown inside the try, so the finally block still clears busy and
                        // releases the semaphore.
                        throw new IOException("BLE " + Device?.Address + " disconnected");
                    }

                    connection.WriteValue(command.Data);
                }

                // The "C" command returns a response with null data at once, without waiting on
                // the event.
                if (command.Name == "C")
                {
                    PLog.VT($"[C] Clean Cache command not wait for response");
                    return new LanroTorResponse(null);
                }

                int timeout = GetTimeoutValue(command);

                PLog.VT("[" + command.Name + "] sent. Timeout setting is:" + timeout);
                Task waitForResponse = _eventWaitHandle.WaitAsync();
                // WhenAny does not cancel the delay; the event task's status is checked
                // afterwards. For example, with a 3000 ms timeout and a reply at 800 ms, the
                // status is RanToCompletion; with no reply, the method logs a timeout.
                await Task.WhenAny(new Task[] { Task.Delay(timeout), waitForResponse }).ConfigureAwait(false);

                if (waitForResponse.Status == TaskStatus.RanToCompletion)
                {
                    PLog.VT(command.Name + " got response.");
                }
                else
                {
                    PLog.VT("[" + command.Name + "] timeout " + timeout + "!");
                }

                // After a timeout this is null unless a notification landed in the meantime.
                return _response;
            }
            finally
            {
                SetBusyStatus(false);
                bleSemaphore.Release();
                PLog.VTM($"{LogId}: Released BLESemaphore");
            }
        }

        /// <summary>
        /// Ordinary commands go straight through; handshakes are deduplicated so that concurrent
        /// callers await one shared task.
        /// </summary>
        public override Task<LanroTorResponse> SendParameterCommandAsync(ParameterizedCommand command, bool isHandshake = false)
        {  
            PLog.VMC($"[{command.Name}] isHandshake={isHandshake}");

            if (!isHandshake)
            {
                return SendParameterizedCommandAsync(command, isHandshake);
            }

            lock (_handshakeLock)
            {
                if (handshakeTask != null)
                {
                    PLog.VTM("Duplicate handshake task - continuing existing handshake");
                    return handshakeTask;
                }

                PLog.VTM("Initiating new handshake task");
                var task = SendParameterizedCommandAsync(command, isHandshake);
                handshakeTask = task;
                PLog.VTM("Handshake initiated, task assigned");

                // The continuation runs whether the task completes, faults or is cancelled, so the
                // next handshake always starts a fresh task.
                task.ContinueWith(_ =>
                {
                    lock (_handshakeLock)
                    {
                        PLog.VTM("Clearing handshake task");
                        handshakeTask = null;  // Clear the task once it's complete
                    }
                });

                return task;
            }
        }

        private readonly object _handshakeLock = new object();

        /// <summary>
        /// Follows the same wait pattern as SendCommandAsync, but writes the command as several
        /// chunks.
        /// </summary>
        private  async Task<LanroTorResponse> SendParameterizedCommandAsync(ParameterizedCommand command, bool isHandshake)
        {
            await bleSemaphore.WaitAsync();

            try
            {
                PLog.VTM($"{LogId}Entered BLESemaphore");
                SetBusyStatus(true);

                _response = null;

                if (!isHandshake)
                {
                    wasLastCommandHandshake = false;
                }

                byte[][] data = command.SplitToChunks(this);

                _eventWaitHandle.Reset();

                for (int i = 0; i < data.Length; i++)
                {
                    // Only "SG" checks cancellation, between chunks; it sets the event and clears
                    // the reply before throwing, and the finally block still releases the
                    // semaphore.
                    if ("SG" == command.Name)
                    {
                        if (Token.IsCancellationRequested)
                        {
                            _eventWaitHandle.Set();
                            _response = null;
                            PLog.VT("Canceled in SG sending progress!");
                            Token.ThrowIfCancellationRequested();
                        }
                    }

                    PLog.VT("[" + command.Name + "] LanrotorAndroidBleModule.SendData: " + i);
                     
                    lock (_connLock)  
                    {
                        if (connection == null)
                        {
                            throw new IOException("BLE " + Device?.Address + " disconnected");
                        }

                        connection.WriteValue(data[i]);    
                    }         

                    // The pause falls between chunks only; 3 chunks add two 100 ms pauses before
                    // the wait starts.
                    if (i < data.Length - 1)
                    {
                        await Task.Delay(100);
                    }
                }
                long beginStamp = DataTransferHelper.GetTimeStampMills();
                int timeout = GetTimeoutValue(command);
                PLog.VT($"[{command.Name}] sent. Timeout setting is:{timeout}");
                Task waitForResponse = _eventWaitHandle.WaitAsync();
                await Task.WhenAny(new Task[] { Task.Delay(timeout), waitForResponse }).ConfigureAwait(false);
                long endStamp = DataTransferHelper.GetTimeStampMills();
                if (waitForResponse.Status == TaskStatus.RanToCompletion)
                {
                    PLog.VT($"[{command.Name}] got response within {endStamp - beginStamp} ms.");
                }
                else
                {
                    PLog.VT($"[{command.Name}] timeout {timeout}!");
                }

                // The handshake flag is set only when a reply came back; a handshake that times
                // out leaves the flag as it was.
                if (isHandshake && (_response != null))
                {
                    wasLastCommandHandshake = true;
                }

                return _response;
            }
            finally
            {
                // Releases the semaphore before clearing busy, the reverse of SendCommandAsync's
                // order.
                bleSemaphore.Release();
                SetBusyStatus(false);
                PLog.VTM($"{LogId}: Released BLESemaphore");
            }
        }

        private void OnConnected(BluetoothGatt gatt, GattStatus status)
        {
            PLog.VTM($"{LogId}");

            // Connected here means only that the link is up; sends still fail until
            // OnConnectionCompleted publishes a connection.
            ConnectedState = ProfileState.Connected;
            base.OnConnected();

            // Service discovery continues in OnServicesDiscovered.
            gatt.DiscoverServices();
        }

        private void OnDisConnected(BluetoothGatt gatt, GattStatus status)
        {
            PLog.VTM($"{LogId}");
            
            ConnectedState = ProfileState.Disconnected;

            // Stops a pending notification setup on this gatt so it cannot publish a connection on
            // it.
            callback.StopNotificationTimer(gatt);

            lock (_connLock)
            {
                // The current connection is closed through its wrapper; any other gatt, such as
                // one whose setup never finished, is closed directly.
                if(gatt == connection?.Gatt)           
                {
                    connection?.Close();
                    connection = null;
                }
                else
                {
                    gatt?.Close();
                }
            }

            Reset();
            // A Success status means a clean disconnect and reports a null error; any other status
            // becomes an error carrying the status name.
            ConnectionError connError = status != GattStatus.Success ? new ConnectionError(Device?.Address, status.ToString()) : null;
            base.OnDisConnected(connError);
            DisconnectedCallback?.Invoke(null, null);
            SetBusyStatus(false);
        }

        private void OnConnectionStateChanged(ProfileState newState, GattStatus status)  
        {
            PLog.VTM($"{LogId}");

            // The callback calls this before OnConnected or OnDisConnected for the same change, so
            // the base class sees the new state first.
            if(newState == ProfileState.Connecting || newState == ProfileState.Connected)  
            {
                isConnectChanging = true;
            }   
            ConnectedState = newState;
            ConnectionError connectionError = status != GattStatus.Success ? new ConnectionError(Device?.Address, status.ToString()) : null;
            base.OnConnectionStatusChanged(connectionError);
        }

        /// <summary>
        /// Runs on the notification timer's thread once the notification setup has been written.
        /// </summary>
        private void OnConnectionCompleted(BleConnection connection)
        {
            PLog.VTM($"{LogId}");
            lock (_connLock)
            {
                this.connection = connection;
                PLog.VTM($"New connection is set");
            }                 
            isConnectChanging = false;
            // A null error reports the link as ready; the manager reads CanSendData, which is now
            // true.
            base.OnConnectionStatusChanged(null);
            SetBusyStatus(false);
        }

        /// <summary>
        /// Raises the busy event on every call, even when the value is unchanged.
        /// </summary>
        private void SetBusyStatus(bool busy)
        {
            PLog.VTM($"{LogId}: busy=>{busy}");
            isBusy = busy;
            OnBusyStatusChanged();
        }

        /// <summary>
        /// Firmware packages are chunked with FWUtils.ChunkArray at the current MTU, pause 100 ms
        /// after every chunk including the last, and wait a fixed 15000 ms. For example, 5 chunks
        /// add 500 ms before the wait starts.
        /// </summary>
        public override async Task<LanroTorResponse> SendFWPackageAsync(AbstractCommand command)
        {
            await bleSemaphore.WaitAsync();

            try
            {
                PLog.VTM($"{LogId}Entered BLESemaphore");
                _response = null;
                SetBusyStatus(true);
                byte[][] data = FWUtils.ChunkArray(command.Data, MTU);

                wasLastCommandHandshake = false;

                _eventWaitHandle.Reset();

                for (int i = 0; i < data.Length; i++)
                {
                    PLog.VT("[" + command.Name + "] LanrotorAndroidBleModule.SendData: " + i);
                    lock (_connLock)
                    {
                        if (connection == null)
                        {
                            throw new IOException("BLE " + Device?.Address + " disconnected");
                        }

                        connection.WriteValue(data[i]);
                    }
                    await Task.Delay(100);
                }

                long beginStamp = DataTransferHelper.GetTimeStampMills();

                int timeout = 15000;

                PLog.VT("[" + command.Name + "] sent. Timeout setting is:" + timeout);
                Task waitForResponse = _eventWaitHandle.WaitAsync();
                await Task.WhenAny(new Task[] { Task.Delay(timeout), waitForResponse }).ConfigureAwait(false);

                long endStamp = DataTransferHelper.GetTimeStampMills();

                if (waitForResponse.Status == TaskStatus.RanToCompletion)
                {
                    PLog.VT($"[{command.Name}] got response within {endStamp - beginStamp} ms.");
                }
                else
                {
                    PLog.VT("[" + command.Name + "] timeout " + timeout + "!");
                }

                return _response;
            }
            finally
            {
                bleSemaphore.Release();
                SetBusyStatus(false);
                PLog.VTM("Released BLESemaphore");
            }
        }

        private class LanrotorAndroidBleModuleCallback : BluetoothGattCallback
        {
            /// <summary>
            /// Set by SetBleMoudle before each ConnectGatt; every override dereferences it.
            /// </summary>
            public LanrotorAndroidBleModule _bleModule;
            /// <summary>
            /// One-shot timer that runs SetNotification; it and connectionBuilder change only under
            /// builderLock.
            /// </summary>
            private Timer notificationTimer;

            /// <summary>
            /// Holds the gatt and characteristics between service discovery and notification setup;
            /// null means no setup is pending.
            /// </summary>
            private BleConnection.Builder connectionBuilder;
            private readonly object builderLock = new object();

            /// <summary>
            /// Returns itself so the bound callback can be passed straight to ConnectGatt.
            /// </summary>
            public LanrotorAndroidBleModule.LanrotorAndroidBleModuleCallback SetBleMoudle(
                    LanrotorAndroidBleModule lanrotorAndroidBleModule)
            {
                _bleModule = lanrotorAndroidBleModule;
                return this;
            }

            public LanrotorAndroidBleModuleCallback()
            { }

            public LanrotorAndroidBleModuleCallback(LanrotorAndroidBleModule ble)
            {
                _bleModule = ble;
            }

            /// <summary>
            /// With a gatt given, only a setup pending on that gatt is stopped.
            /// </summary>
            public void StopNotificationTimer(BluetoothGatt gatt = null)
            {
                lock (builderLock)
                {
                    // When a gatt is given but no builder or a builder for another gatt is
                    // pending, the method returns without change.
                    if (gatt != null && connectionBuilder?.gatt != gatt) return;
                    notificationTimer?.Dispose();
                    notificationTimer = null;
                    connectionBuilder = null;
                }
            }
 
            public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
            {
                base.OnConnectionStateChange(gatt, status, newState);
                PLog.VTM($"{_bleModule.LogId}: status({status}) newState=[{newState}] for {gatt?.Device?.Address}");

                // Module state is updated before the Connected or Disconnected handler runs.
                _bleModule.OnConnectionStateChanged(newState, status);

                switch (newState)
                {
                    case ProfileState.Connected:
                        _bleModule.OnConnected(gatt, status);
                        break;

                    case ProfileState.Disconnected:
                        _bleModule.OnDisConnected(gatt, status);
                        break;
                }
            }

            /// <summary>
            /// Builds a text dump of a service for logging, recursing into included services and
            /// indenting two spaces per level.
            /// </summary>
            private static String ServiceAsString(BluetoothGattService s, int level)
            {
                StringBuilder sb = new StringBuilder();
                string prefix = new string(' ', level * 2);

                sb.Append(prefix).Append(string.Format("UUID:[{0}] Type:{1}", s.Uuid, s.Type));

                sb.Append(prefix).Append("\nIncludedServices: [count=").Append(s.IncludedServices.Count).Append("]:");
                foreach (BluetoothGattService iService in s.IncludedServices)
                {
                    sb.Append("\n").Append(ServiceAsString(iService, level + 1));
                }

                sb.Append("\nCharacteristics: [count=").Append(s.Characteristics.Count).Append("]:");
                foreach (BluetoothGattCharacteristic iCharacteristic in s.Characteristics)
                {
                    sb.Append(string.Format("\nUUID:[{0}] Descriptors: [count={1}] Properties: [{2}] Permissions: [{3}]",
                                            iCharacteristic.Uuid, iCharacteristic.Descriptors.Count,
                                            iCharacteristic.Properties, iCharacteristic.Permissions));
                }

                return sb.ToString();
            }

            public override void OnMtuChanged(BluetoothGatt gatt, int mtu, GattStatus status)
            {
                PLog.VTM(_bleModule.LogId + ": for " + gatt?.Device?.Address);
                base.OnMtuChanged(gatt, mtu, status);

                if (status == GattStatus.Success)
                {
                    // Subtracts the 3-byte ATT header; a granted 185 gives 182 bytes per write. A
                    // failed request leaves MTU unchanged.
                    _bleModule.MTU = mtu - 3;
                }

                PLog.VT($"MTU changed status ({status}) and mtu is [{_bleModule.MTU}]");
            }

            private void SetNotification(object state)
            {
                BleConnection connection;
                lock (builderLock)
                {
                    PLog.VTM(_bleModule.LogId + ": for " + connectionBuilder?.gatt?.Device?.Address);
                    // A cleared builder means a disconnect or stop came first, so nothing is
                    // published.
                    if (connectionBuilder?.gatt == null)
                    {
                        StopNotificationTimer();
                        return;
                    }

                    // Enables notifications locally, then writes the enable value to the
                    // characteristic's descriptor so the printer starts sending them.
                    connectionBuilder.gatt.SetCharacteristicNotification(connectionBuilder.notify, true);

                    BluetoothGattDescriptor d = connectionBuilder.notify.GetDescriptor(Java.Util.UUID.FromString("00002902-0000-1000-8000-00805f9b34fb"));
                    d.SetValue(BluetoothGattDescriptor.EnableNotificationValue.ToArray());
                    connectionBuilder.gatt.WriteDescriptor(d);

                    // The builder is consumed inside the lock, so a concurrent stop cannot observe
                    // a half-finished setup.
                    connection = connectionBuilder.Build();  
                    connectionBuilder = null;
                    PLog.VTM(_bleModule.LogId + ": Connection is built, builder released");
                }                   
                // Called outside builderLock; OnConnectionCompleted takes _connLock and clears
                // busy, and the manager's ConnectedCallback then starts its handshake.
                _bleModule.OnConnectionCompleted(connection);
                _bleModule.ConnectedCallback?.Invoke(null, null);
                PLog.VTM("2");
            }

            public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
            {
                PLog.VTM(string.Format("{0}: for {1}: status({2})", _bleModule.LogId, gatt?.Device?.Address, status));

                base.OnServicesDiscovered(gatt, status);

                // A failed discovery creates no builder, so no connection is published for this
                // gatt.
                if (status == GattStatus.Success)
                {
                    foreach (BluetoothGattService iService in gatt.Services)
                    {
                        PLog.VT(string.Format("GATT Services discovered for device [{0}] ({1}): [{2}]", gatt.Device.Address, status, ServiceAsString(iService, 0)));
                    }

                    // If the service or characteristics are missing, these lookups return null and
                    // the setup stops here.
                    BluetoothGattService service = gatt.GetService(Java.Util.UUID.FromString("569a1101-b87f-490c-92cb-11ba5ea5167c"));
                    BluetoothGattCharacteristic write = service?.GetCharacteristic(Java.Util.UUID.FromString("569a2001-b87f-490c-92cb-11ba5ea5167c"));
                    BluetoothGattCharacteristic notify = service?.GetCharacteristic(Java.Util.UUID.FromString("569a2000-b87f-490c-92cb-11ba5ea5167c"));
                    if (write == null || notify == null)
                    {
                        PLog.VTM(_bleModule.LogId + ": Expected service or characteristics not found for: " + gatt?.Device?.Address);
                        return;
                    }

                    lock (builderLock)
                    {
                        // Replaces any pending builder; the new one is tied to this gatt, which
                        // lets StopNotificationTimer(gatt) match it.
                        connectionBuilder = new BleConnection.Builder(gatt) { write = write, notify = notify };
                        PLog.VTM(_bleModule.LogId + ": Connection builder created for: " + gatt?.Device?.Address);

                        // Fires once after 600 ms; Timeout.Infinite stops it from repeating.
                        notificationTimer = new Timer(SetNotification, null, 600, Timeout.Infinite);
                    }

                    // Requested after the timer is armed, so MTU negotiation runs while the timer
                    // counts down.
                    gatt.RequestMtu(185);
                }
            }

            public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
            {
                base.OnCharacteristicWrite(gatt, characteristic, status);
                // Only logs; write completion does not gate the next write.
                PLog.VT($"{_bleModule.LogId}: BLE Write data {status} bytes={characteristic.GetValue().Length}");
            }

            public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
            {
                base.OnCharacteristicChanged(gatt, characteristic);

                byte[] respdata = characteristic.GetValue();
                string respstr = Encoding.ASCII.GetString(respdata);
                string cmdName = "";
                // Replies shorter than 3 bytes get an empty name; otherwise the name is the
                // characters at positions 1 and 2, so a 5-byte reply "xABcd" is named "AB".
                if (respdata.Length >= 3)
                {
                    cmdName = respstr.Substring(1, 2);
                }

                PLog.VT($"{_bleModule.LogId}: [{cmdName}] return. Length:{respdata.Length}, Character:{respstr}, Number:{DataTransferHelper.GetStringofBytes(respdata)}");
                // Every notification replaces the stored reply and wakes whichever command is
                // waiting, whatever its name.
                _bleModule._response = new LanroTorResponse(respdata);
                _bleModule._response.Name = cmdName;
                _bleModule._eventWaitHandle.Set();
            }
        }
    }
}
