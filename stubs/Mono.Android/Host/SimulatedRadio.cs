// Stands in for the phone's Bluetooth radio: device stand-ins register here, advertise to LE scans and accept GATT and RFCOMM links.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Java.Util;

namespace AndroidHost.Radio
{
    public static class SimulatedRadio
    {
        private static readonly object sync = new object();
        private static readonly List<SimulatedDevice> devices = new List<SimulatedDevice>();
        private static readonly Dictionary<ScanCallback, CancellationTokenSource> scans =
            new Dictionary<ScanCallback, CancellationTokenSource>();
        private static volatile bool enabled = true;

        /// <summary>
        /// Time between two advertisements of a device during a scan.
        /// </summary>
        public static int AdvertisingIntervalMs { get; set; } = 100;

        public static int ConnectDelayMs { get; set; } = 30;

        /// <summary>
        /// How long a connection to a device out of range takes to fail.
        /// </summary>
        public static int ConnectTimeoutMs { get; set; } = 1000;

        public static bool IsEnabled => enabled;

        public static IReadOnlyList<SimulatedDevice> Devices
        {
            get
            {
                lock (sync)
                {
                    return devices.ToList();
                }
            }
        }

        public static void Register(SimulatedDevice device)
        {
            lock (sync)
            {
                devices.RemoveAll(d => d.Address == device.Address);
                devices.Add(device);
            }
        }

        /// <summary>
        /// The device leaves the radio's range; its open links drop.
        /// </summary>
        public static void Unregister(SimulatedDevice device)
        {
            lock (sync)
            {
                devices.Remove(device);
            }
            (device as SimulatedBleDevice)?.DropLinks((GattStatus)8);
            (device as SimulatedClassicDevice)?.CloseLinks();
        }

        /// <summary>
        /// Turns the radio on or off and broadcasts the adapter's state change, as Android does.
        /// Turning it off ends scans and links.
        /// </summary>
        public static void SetEnabled(bool on)
        {
            if (enabled == on)
            {
                return;
            }
            enabled = on;
            if (!on)
            {
                List<CancellationTokenSource> running;
                lock (sync)
                {
                    running = scans.Values.ToList();
                    scans.Clear();
                }
                running.ForEach(s => s.Cancel());
                foreach (var device in Devices)
                {
                    (device as SimulatedBleDevice)?.DropLinks((GattStatus)8);
                    (device as SimulatedClassicDevice)?.CloseLinks();
                }
            }
            // Only the new state is sent, at once, whereas Android also sets EXTRA_PREVIOUS_STATE
            // and passes through the turning-on and turning-off states first.
            var intent = new Intent(BluetoothAdapter.ActionStateChanged)
                .PutExtra(BluetoothAdapter.ExtraState, (int)(on ? State.On : State.Off));
            Application.Context.SendBroadcast(intent);
        }

        public static SimulatedDevice Find(string address)
        {
            lock (sync)
            {
                return devices.FirstOrDefault(d => string.Equals(d.Address, address, StringComparison.OrdinalIgnoreCase));
            }
        }

        internal static SimulatedBleDevice FindConnectable(string address)
        {
            var device = Find(address) as SimulatedBleDevice;
            return enabled && device != null && device.Connectable ? device : null;
        }

        internal static void StartScan(ScanCallback callback)
        {
            var cts = new CancellationTokenSource();
            lock (sync)
            {
                if (!enabled)
                {
                    return;
                }
                if (scans.ContainsKey(callback))
                {
                    Task.Run(() => callback.OnScanFailed(ScanFailure.AlreadyStarted));
                    return;
                }
                scans.Add(callback, cts);
            }
            Task.Run(() => ScanLoop(callback, cts.Token));
        }

        internal static void StopScan(ScanCallback callback)
        {
            lock (sync)
            {
                if (scans.TryGetValue(callback, out var cts))
                {
                    scans.Remove(callback);
                    cts.Cancel();
                }
            }
        }

        /// <summary>
        /// Each advertising LE device is reported once per interval while the scan runs.
        /// </summary>
        private static async Task ScanLoop(ScanCallback callback, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                foreach (var device in Devices.OfType<SimulatedBleDevice>().Where(d => d.Advertising))
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    var result = new ScanResult(new BluetoothDevice(device.Address), new ScanRecord(device.GetAdvertisement()),
                        device.Rssi, device.Connectable);
                    try
                    {
                        callback.OnScanResult(ScanCallbackType.AllMatches, result);
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.WriteLine("Scan callback failed: " + e);
                    }
                }
                try
                {
                    await Task.Delay(AdvertisingIntervalMs, token);
                }
                catch (TaskCanceledException)
                {
                    return;
                }
            }
        }

        internal static RfcommLink ConnectRfcomm(string address, UUID serviceUuid)
        {
            var device = Find(address) as SimulatedClassicDevice;
            if (!enabled || device == null || !device.Bonded || !device.InRange)
            {
                // This fails at once, whereas Android's socket connect to an unreachable device
                // first waits for the attempt to time out.
                throw new IOException("read failed, socket might closed or timeout");
            }
            var link = new RfcommLink(device);
            device.Accept(link, serviceUuid);
            return link;
        }
    }
}
