/*
 * Runs the app's Bluetooth discovery against simulated devices on the shared radio. It checks
 * which advertised names become printers in a PrinterManager, and that a discovered printer comes
 * back from storage. Discovery events are forwarded to PrinterManager.OnPrinterDiscovered as the
 * app does. Each test waits with Host.Until for the printer to be listed before it stops the scan.
 * Devices are unregistered at the end so they stop answering scans in later tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using AndroidHost.Radio;
using Connectivity.Droid.Discovery;
using LanroTor.Droid.Drivers;
using LanroTor.Droid.Printers;
using Valrenia.POVX.Discovery;
using Valrenia.POVX.Discovery.Droid;
using Valrenia.POVX.Printers;
using Xunit;

namespace LanroTor.Droid.Tests
{
    public class DiscoveryTests
    {
        /// <summary>The Bluetooth part of the app's discovery graph and drivers (003 DroidDiscoveryManager and DriverManager).</summary>
        private class BleDiscoveryManager : DiscoveryManager
        {
            /// <summary>
            /// Adds the scan method and the services step first, then registers the driver's
            /// handlers twice: once for BleResult, built with that step, and once for
            /// BleServicesResult.
            /// </summary>
            public BleDiscoveryManager()
            {
                AddDiscoveryMethod(new BleDiscovery(this));
                var step = new BleServicesStep(this, Application.Context);
                AddDiscoveryStep(step);
                new LanroTorBleDriverAndroid<BleResult>(step).InitHandlers(this);
                new LanroTorBleDriverAndroid<BleServicesResult>().InitHandlers(this);
            }
        }

        [Fact]
        public async Task BleScan_FindsAdvertisingPrinter_AndPrinterManagerListsItOnce()
        {
            var device = Host.Printer("TMGO 3000");
            // A second device whose name must never reach the printer list, so the test can show
            // that names are filtered.
            var headset = Host.Printer("Headset 12");
            var printers = new PrinterManager();
            var added = new List<IPrinter>();
            // Added printers are collected across every list change, which lets the test count how
            // often the device was added.
            printers.PrinterListChanged += (s, e) => { lock (added) added.AddRange(e.PrintersAdded); };
            var discovery = new BleDiscoveryManager();
            discovery.DiscoveryPrinter += (s, e) => printers.OnPrinterDiscovered(e.Printer);

            int adverts = 0;
            // Counts this device's adverts straight from the BLE service, apart from discovery.
            // Interlocked is used because the handler runs off the test thread.
            BleService.Instance.DeviceDiscovered += (s, e) => { if (e.ScanResult.Device.Address == device.Address) Interlocked.Increment(ref adverts); };

            discovery.StartDiscovery();
            await Host.Until(() => printers.FindPrinterByAddress(device.Address) != null, "the printer in the list");
            // Adverts keep coming; the printer stays listed once and the headset never shows.
            await Host.Until(() => adverts >= 5, "more adverts");
            discovery.StopDiscovery();

            var printer = Assert.IsType<LanrotorAndroidBlePrinter>(printers.FindPrinterByAddress(device.Address));
            Assert.Equal("TMGO 3000", printer.Name);
            Assert.Equal(device.Address, printer.PrinterId);
            // At least five adverts arrived by this point, yet the device must appear exactly once
            // among all added printers.
            lock (added) Assert.Single(added, p => p.Address == device.Address);
            Assert.Null(printers.FindPrinterByAddress(headset.Address));
            SimulatedRadio.Unregister(device);
            SimulatedRadio.Unregister(headset);
        }
            /// <summary>
            /// From these cases, "TM GO 100" and "TMGOS 3000" are listed but "tmgo 3000" and "My
            /// TMGO" are not. The match is therefore case-sensitive and applies to the start of the
            /// name.
            /// </summary>
            [Theory]
        [InlineData("TM GO 100", true)]
        [InlineData("TMGOS 3000", true)]
        [InlineData("tmgo 3000", false)]
        [InlineData("My TMGO", false)]
        public async Task OnlyAdvertisedNamesStartingWithTheSupportedTypes_BecomePrinters(string name, bool found)
        {
            var device = Host.Printer(name);
            // The marker is registered after the device. By the scan order noted below, once the
            // marker is listed the device's advert has already been handled.
            var marker = Host.Printer("TMGO marker");
            var printers = new PrinterManager();
            var discovery = new BleDiscoveryManager();
            discovery.DiscoveryPrinter += (s, e) => printers.OnPrinterDiscovered(e.Printer);

            discovery.StartDiscovery();
            // Each scan round reports the devices in the order they came in range, so once the
            // marker is listed the other device's advert went through the handlers too.
            await Host.Until(() => printers.FindPrinterByAddress(marker.Address) != null, "the marker printer");
            discovery.StopDiscovery();

            Assert.Equal(found, printers.FindPrinterByAddress(device.Address) != null);
            SimulatedRadio.Unregister(device);
            SimulatedRadio.Unregister(marker);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task DiscoveredPrinter_IsRestoredAtTheNextStart_NamedFromStorageWhenOutOfRange(bool inRange)
        {
            var device = Host.Printer("TMGO 3000");
            // ClearPrinters(true) runs first, so the count of one awaited below refers to the
            // printer stored here.
            new PrinterManager().ClearPrinters(true);
            // A throwaway manager stores the discovered printer. The save completes later, so the
            // test waits on the storage count.
            new PrinterManager().OnPrinterDiscovered(new LanrotorAndroidBlePrinter(new LanrotorAndroidBleModule(device.Address)));
            var storage = new Valrenia.POVX.Storage.PrinterConnectorsStorage();
            await Host.Until(() => storage.GetPrintersAsync().Result.Count == 1, "the stored printer");
            // When out of range, the device is unregistered before the restore, so the radio
            // cannot supply the name and it has to come from storage.
            if (!inRange) SimulatedRadio.Unregister(device);

            var printers = new PrinterManager();
            await printers.RestorePrintersFromStorage();
            var restored = Assert.IsType<LanrotorAndroidBlePrinter>(printers.FindPrinterByAddress(device.Address));
            Assert.Equal("TMGO 3000", restored.Name);
            // In range, the module's Device has a name; out of range, that name is null. In both
            // cases restored.Name still matches the stored name.
            Assert.Equal(inRange, restored.ConnectionModule is LanrotorAndroidBleModule m && m.Device.Name != null);
            printers.ClearPrinters(true);
            SimulatedRadio.Unregister(device);
        }
    }
}
