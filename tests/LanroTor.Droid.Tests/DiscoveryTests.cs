using System.Collections.Generic;
using System.Linq;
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
            var headset = Host.Printer("Headset 12");
            var printers = new PrinterManager();
            var added = new List<IPrinter>();
            printers.PrinterListChanged += (s, e) => { lock (added) added.AddRange(e.PrintersAdded); };
            var discovery = new BleDiscoveryManager();
            discovery.DiscoveryPrinter += (s, e) => printers.OnPrinterDiscovered(e.Printer);

            discovery.StartDiscovery();
            await Host.Until(() => printers.FindPrinterByAddress(device.Address) != null, "the printer in the list");
            // Adverts keep coming; the printer stays listed once and the headset never shows.
            await Task.Delay(5 * SimulatedRadio.AdvertisingIntervalMs);
            discovery.StopDiscovery();

            var printer = Assert.IsType<LanrotorAndroidBlePrinter>(printers.FindPrinterByAddress(device.Address));
            Assert.Equal("TMGO 3000", printer.Name);
            Assert.Equal(device.Address, printer.PrinterId);
            lock (added) Assert.Single(added, p => p.Address == device.Address);
            Assert.Null(printers.FindPrinterByAddress(headset.Address));
            SimulatedRadio.Unregister(device);
            SimulatedRadio.Unregister(headset);
        }
    }
}
