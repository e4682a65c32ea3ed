/*
 * Keeps a single process-wide BLE scan running while any caller holds a scan or discovery token,
 * and forwards each scan result to DeviceDiscovered subscribers. Callers create the service once
 * with InitService, then use Instance to add or remove tokens. Each token change runs
 * UpdateScanState under scanLock, which starts or stops the system scan with one shared callback.
 * Once StartMonitoringBleState registers the broadcast receiver, the adapter turning on reruns
 * that update, so tokens added while Bluetooth was off take effect later.
 */
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Android.OS;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Valrenia.POVX.Logs;

namespace Connectivity.Droid.Discovery
{
    /**
     * Service that exposes Bluetooth LE scanning functionality, emitting DeviceDiscoveredEventArgs as devices
     * are discovered.
     */
    public class BleService
    {
        /// <summary>
        /// Guards both creation and reads of instance, so a second InitService call reliably sees
        /// the first one's result and throws.
        /// </summary>
        private static readonly object _instanceLock = new object();
        private static BleService instance = null;
        public static BleService Instance
        {
            get
            {
                lock (_instanceLock)
                {
                    // Returns null until InitService has run.
                    return instance;
                }
            }
        }

        /**
         * Must be called before Instance
         */
        public static void InitService(BluetoothManager bluetoothManager)
        {
            lock (_instanceLock)
            {
                // Throwing here, rather than replacing the instance, keeps event subscribers and
                // the registered receiver tied to one object.
                if (instance != null)
                    throw new InvalidOperationException("BleService is already initialized");

                instance = new BleService(bluetoothManager);
            }
        }


        public event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered;

        private readonly BluetoothManager bluetoothManager;
        /// <summary>
        /// Keyed by token Id. Scan and discovery tokens sit in separate dictionaries, but both
        /// counts feed the same on/off decision.
        /// </summary>
        private readonly ConcurrentDictionary<string, BleToken> discoveryTokens =
            new ConcurrentDictionary<string, BleToken>();
        private readonly ConcurrentDictionary<string, BleToken> scanTokens = new ConcurrentDictionary<string, BleToken>();
        /// <summary>
        /// Serialises token changes with UpdateScanState, so concurrent start and stop calls cannot
        /// interleave and leave the scanner in the wrong state.
        /// </summary>
        private readonly object scanLock = new object();
        private readonly BleCallback bleCallback;
        private readonly BleStateReceiver bleStateReceiver;

        private BleService(BluetoothManager bluetoothManager)
        {
            this.bluetoothManager = bluetoothManager;
            // The same callback object is passed to every StartScan and StopScan, because Android
            // identifies the scan to stop by its callback.
            bleCallback = new BleCallback(this);
            bleStateReceiver = new BleStateReceiver();
            // The receiver exists from construction but gets no broadcasts until
            // StartMonitoringBleState registers it.
            bleStateReceiver.BleEnabled += OnBleEnabled;
        }

        /**
         * Generate tokens
         */
        public static ScanToken NewScanToken(string deviceAddress)
        {
            // Scan and discovery tokens draw their ids from the same BleToken.NewId source.
            return new ScanToken(BleToken.NewId(), deviceAddress);
        }

        public static BleToken NewDiscoveryToken()
        {
            return new BleToken(BleToken.NewId());
        }

        /**
         * Bluetooth enabled, reload our scans
         */
        private void OnBleEnabled(object sender, EventArgs args)
        {
            lock (scanLock)
            {
                UpdateScanState();
            }
        }

        /**
         * Start scanning for BLE with a ScanToken
         */
        public void StartScan(ScanToken token)
        {
            PLog.VMC("");
            lock (scanLock)
            {
                // Only a newly added Id triggers an update, so repeating StartScan with the same
                // token does nothing.
                if (scanTokens.TryAdd(token.Id, token))
                {
                    UpdateScanState();
                }
            }
        }

        public void StopScan(ScanToken token)
        {
            PLog.VMC("");
            lock (scanLock)
            {
                BleToken _tmp;
                // Stopping a token that was never added, or was already removed, is a no-op.
                if (scanTokens.TryRemove(token.Id, out _tmp))
                {
                    UpdateScanState();
                }
            }
        }


        public void StartDiscovery(BleToken token)
        {
            PLog.VMC("");
            lock (scanLock)
            {
                if (discoveryTokens.TryAdd(token.Id, token))
                {
                    UpdateScanState();
                }
            }
        }

        public void StopDiscovery(BleToken token)
        {
            PLog.VMC("");
            lock (scanLock)
            {
                BleToken _tmp;
                if (discoveryTokens.TryRemove(token.Id, out _tmp))
                {
                    UpdateScanState();
                }
            }
        }

        /**
         * Stop/Start scanning based on whether we have any tokens
         */
        private void UpdateScanState()
        {
            var adapter = bluetoothManager.Adapter;
            var scanner = adapter?.BluetoothLeScanner;
            // The token change has already been recorded when this returns early. Scanning catches
            // up when OnBleEnabled or StartMonitoringBleState calls this again.
            if (adapter == null || !adapter.IsEnabled || scanner == null)
            {
                var adapterState = adapter == null ? "null" :
                    (!adapter.IsEnabled ? "disabled" : "missing BLE scanner");
                PLog.VTM("Can't modify BLE scan state: adapter is " + adapterState);
                return;
            }

            // For example, 0 scan tokens and 1 discovery token start a scan. Removing the last
            // token of both kinds stops it.
            var shouldBleScan = discoveryTokens.Count > 0 || scanTokens.Count > 0;
            if (shouldBleScan)
            {
                PLog.VTM($"Starting scan for {scanTokens.Count} scan and {discoveryTokens.Count} discovery tokens.");
                // With no filters or settings passed, every advertising device in range is
                // reported.
                scanner.StartScan(bleCallback);
            }
            else
            {
                PLog.VTM($"No scan/discovery tokens, stopping BLE scan");
                scanner.StopScan(bleCallback);
            }
        }


        /**
         * Callbacks for BLE scan discovery
         */
        private class BleCallback : ScanCallback
        {
            private readonly BleService bleService;

            public BleCallback(BleService bleService)
            {
                this.bleService = bleService;
            }

            public override void OnBatchScanResults(IList<ScanResult> results)
            {
                base.OnBatchScanResults(results);

                // Each batched entry is forwarded on its own, so subscribers get the same
                // per-result event either way.
                foreach (var result in results)
                {
                    bleService.OnScanResult(result);
                }
            }

            public override void OnScanResult(ScanCallbackType callbackType, ScanResult result)
            {
                base.OnScanResult(callbackType, result);

                bleService.OnScanResult(result);
            }

            public override void OnScanFailed(ScanFailure errorCode)
            {
                base.OnScanFailed(errorCode);
                // Failures are only logged. Tokens stay recorded, and nothing retries until the
                // next token change or adapter-on event.
                PLog.VTM("BLE Scan failed: " + errorCode.ToString());
            }
        }

        protected void OnScanResult(ScanResult scanResult)
        {
            // Every result produces a new event, including repeated sightings of the same device.
            DeviceDiscovered?.Invoke(this, new DeviceDiscoveredEventArgs(scanResult));
        }


        private class BleStateReceiver : BroadcastReceiver
        {
            public event EventHandler BleEnabled;

            public override void OnReceive(Context context, Intent intent)
            {
                string action = intent.Action;
                if (action != BluetoothAdapter.ActionStateChanged) return;

                // If the extra is missing, int.MinValue becomes an unnamed State value that is
                // logged but never equals On.
                int state = intent.GetIntExtra(BluetoothAdapter.ExtraState, int.MinValue);
                var stateEnum = (State)Enum.ToObject(typeof(State), state);
                PLog.VTM("BLE state changed to: " + stateEnum.ToString());

                // Device is on
                if (stateEnum == State.On)
                {
                    // Only the On transition triggers a rescan. Turning Bluetooth off does not
                    // clear tokens, so scans resume when the adapter comes back.
                    BleEnabled?.Invoke(this, null);
                }
            }
        }

        public void StartMonitoringBleState(Context context)
        {
            // Updating right after registering covers an adapter that was already on before the
            // receiver could see any state change.
            context.RegisterReceiver(bleStateReceiver, new IntentFilter(BluetoothAdapter.ActionStateChanged));
            lock (scanLock)
            {
                UpdateScanState();
            }
        }

        public void StopMonitoringBleState(Context context)
        {
            // Unregistering only stops automatic restarts on adapter-on. The current scan and
            // recorded tokens stay as they are.
            context.UnregisterReceiver(bleStateReceiver);
        }
    }
}
