using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using AndroidHost.Radio;
using Connectivity.Droid.Discovery;
using LanroTor.Droid.Printers;
using LanroTorPrinterDevice;
using Valrenia.POVX.Printers.Connection;
using Valrenia.POVX.Printers.Status;
using Xunit;

// The radio, the BLE service and the storage are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanroTor.Droid.Tests
{
    internal static class Host
    {
        private static int deviceCount;

        /// <summary>The storage's sqlite file goes to a fresh temporary home; the BLE service starts as the app starts it.</summary>
        [ModuleInitializer]
        internal static void Start()
        {
            var home = Path.Combine(Path.GetTempPath(), "lanrotor-droid-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            BleService.InitService((BluetoothManager)Application.Context.GetSystemService(Context.BluetoothService));
        }

        /// <summary>A printer switched on within range, with an address of its own.</summary>
        public static LanroTorPrinterDevice.LanroTorPrinterDevice Printer(string name = "TMGO 3000")
        {
            var device = new LanroTorPrinterDevice.LanroTorPrinterDevice($"C0:FF:EE:00:00:{Interlocked.Increment(ref deviceCount):X2}", name);
            SimulatedRadio.Register(device);
            return device;
        }

        /// <summary>The app's printer object for a device, as the discovery handler builds it.</summary>
        public static LanrotorAndroidBlePrinter AppPrinter(SimulatedDevice device)
        {
            return new LanrotorAndroidBlePrinter(new LanrotorAndroidBleModule(device.Address));
        }

        /// <summary>
        /// Asks the printer's connection manager for the link as the app's users do (a token held
        /// for the test) and waits until data can be sent and the handshake went out.
        /// </summary>
        public static async Task Connect(LanrotorAndroidBlePrinter printer, LanroTorPrinterDevice.LanroTorPrinterDevice device)
        {
            printer.ConnectionManager.RequestConnection(new GuidConnectionToken(printer));
            await Until(() => printer.ConnectionManager.CanSendData && device.Frames.Any(f => f.Name == "WO"), "connection and handshake");
        }

        public static async Task Until(Func<bool> condition, string what, int seconds = 20)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(seconds)) throw new TimeoutException("Timed out waiting for " + what);
                await Task.Delay(20);
            }
        }

        /// <summary>The value of a status field in the published snapshot, found by its id.</summary>
        public static object StatusValue(IStatus status, string id)
        {
            return Find(status.Root, id) is IStatusField field ? field.Value?.Value : null;
        }

        private static IStatusNode Find(IStatusNode node, string id)
        {
            if (node.Id == id) return node;
            IEnumerable<IStatusNode> children = node is IStatusMap map ? map.Items.Values
                : node is IStatusArray array ? array.Items : Enumerable.Empty<IStatusNode>();
            return children.Select(c => Find(c, id)).FirstOrDefault(n => n != null);
        }
    }
}
