/*
 * Reports paired Bluetooth Classic printers to the discovery callback by scanning the adapter's
 * bonded device list on a background task, without running a radio search. Start launches the scan
 * and Stop requests its cancellation. Each qualifying device is wrapped in a BtResult and handed
 * to OnDiscovery through TryAddPrinter. Two caches that last for the object's lifetime remember
 * every address already judged, so a later Start reports only newly bonded devices.
 */
using System;
using Android.Bluetooth;
using Valrenia.POVX.Discovery;
using System.Threading.Tasks;
using Valrenia.POVX.Logs;
using System.Threading;
using System.Collections.Generic;

namespace ThermomarkOld.Droid.Discovery.BluetoothClassic
{
    public class BtClassicPassiveDiscovery : DiscoveryMethod<BtResult>
    {
        // Bluetooth class for Printing devices
        private const int BLUETOOTH_PRINTER_DEVICE_CLASS = 1664;

        private readonly BluetoothManager bluetoothManager;

        private Task task;
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// A device found in either cache is skipped on later scans. knownNotPrinters also receives
        /// printers that had no name or whose report failed, so those are not retried.
        /// </summary>
        private Dictionary<string, BluetoothDevice> knownPrinters = new Dictionary<string, BluetoothDevice>();
        private HashSet<string> knownNotPrinters = new HashSet<string>();

        public BtClassicPassiveDiscovery(IDiscoveryManagerCallback callback, BluetoothManager btManager) : base(callback)
        {
            PLog.V("Thermomark#BtClassicPassiveDiscovery.ctor");
            this.bluetoothManager = btManager;
        }

        public override void Start()
        {
            PLog.V("Thermomark#BtClassicPassiveDiscovery.Start");
            BluetoothAdapter adapter = bluetoothManager.Adapter;
            // Without an adapter no task is started, and task and cancellationTokenSource keep
            // their previous values.
            if ((object)adapter == null)
            {
                return;
            }

            cancellationTokenSource = new CancellationTokenSource();
            var token = cancellationTokenSource.Token;

            task = Task.Run(() =>
            {
                // A token cancelled before the body runs throws here, before the bonded list is
                // read.
                token.ThrowIfCancellationRequested();
                try
                {
                    var bondedDevices = adapter.BondedDevices;
                    if ((object)bondedDevices == null) return;

                    foreach (BluetoothDevice device in bondedDevices)
                    {
                        // Cancellation is checked once per device, so Stop takes effect between
                        // devices and never partway through a report.
                        if (token.IsCancellationRequested)
                        {
                            token.ThrowIfCancellationRequested();
                        }
                        string address = device.Address;
                        if ((object)address == null) continue;

                        if(knownNotPrinters.Contains(address) || knownPrinters.ContainsKey(address))
                        {                            
                            continue;
                        }

                        BluetoothClass bluetoothCls = device.BluetoothClass;
                        // A device counts as a printer only if its class equals the printer
                        // constant, its type is Classic or Dual, it has a name, and the report
                        // succeeds; in every other case control reaches the knownNotPrinters add.
                        if (bluetoothCls != null && (int)bluetoothCls.DeviceClass == BLUETOOTH_PRINTER_DEVICE_CLASS)
                        {
                            if ((device.Type == BluetoothDeviceType.Classic || device.Type == BluetoothDeviceType.Dual) &&
                                device.Name is string name)
                            {
                                PLog.V($"Thermomark#BtClassicPassiveDiscovery.Task: BluetoothDevice={address}=btCls:0x{bluetoothCls}={name}");
                                if (TryAddPrinter(address, name))
                                {
                                    this.knownPrinters.Add(address, device);
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            PLog.V($"Thermomark#Bluetooth class is not a Printer: {bluetoothCls} for {address}");
                        }
                        this.knownNotPrinters.Add(address);
                    }
                }
                catch (Exception e)
                {
                    // Every exception, including the cancellation exception, is printed and
                    // rethrown, so the task ends faulted or cancelled.
                    Console.WriteLine("Failed: " + e.Message);
                    Console.WriteLine(e);
                    throw;
                }
            }, token);
        }

        /// <summary>
        /// Returns false instead of throwing when OnDiscovery fails; with the default isFakePrinter
        /// the result carries the manager's current adapter, otherwise a null adapter.
        /// </summary>
        private bool TryAddPrinter(string address, string name, bool isFakePrinter = false)
        {
            try
            {
                var adapter = bluetoothManager.Adapter;
                OnDiscovery(new BtResult(isFakePrinter ? null : adapter, address, name));
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine($"Failed to add Printer: {address}={name}: {e.Message}");
                Console.WriteLine(e);
            }
            return false;
        }

        public override void Stop()
        {
            PLog.V("Thermomark#BtClassicPassiveDiscovery.Stop");
            // Only signals a scan that is still running and not yet cancelled, and returns without
            // waiting for it to finish.
            if (task != null && !task.IsCompleted && cancellationTokenSource != null && !cancellationTokenSource.IsCancellationRequested)
            {
                cancellationTokenSource.Cancel();
            }
        }
    }
}
