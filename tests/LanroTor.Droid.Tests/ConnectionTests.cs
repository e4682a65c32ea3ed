/*
 * Drives the app's BLE printer object against a simulated printer on the shared radio, from the
 * connection request to the disconnect. Each test creates the device with Host.Printer and wraps
 * it in the app's printer object. Every ChangedConnectionState event is recorded as one bool,
 * connected and able to send. The tests wait with Host.Until polling instead of fixed delays. The
 * device is unregistered at the end so that later tests, which run one at a time, never see it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanroTor.Core.Printers;
using LanroTor.Droid.Printers;
using Valrenia.POVX.Printers.Connection;
using Xunit;
using Device = LanroTorPrinterDevice.LanroTorPrinterDevice;

namespace LanroTor.Droid.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public async Task Connect_NegotiatesMtuAndNotifications_StatusFilledByRequestsAndAdverts()
        {
            var device = Host.Printer();
            var printer = Host.AppPrinter(device);
            var states = new List<bool>();
            // The handler runs on whichever thread raises the event, so the list is locked here
            // and also wherever the assertions read it.
            printer.ConnectionManager.ChangedConnectionState += (s, e) => { lock (states) states.Add(e.IsConnected && e.CanSendData); };

            await Host.Connect(printer, device);
            Assert.Equal(182, printer.ConnectionModule.MTU);
            Assert.True(device.Links.Single().IsSubscribed(Device.NotifyUuid));
            lock (states) Assert.Equal(true, states.Last());

            var status = (LanrotorAndroidBleStatus)printer.GetStatus();
            // RequestUpdate on the root id asks for the whole tree, and the values arrive later.
            // The test therefore waits for firmware_version to appear before it reads the other
            // fields.
            Assert.True(status.RequestUpdate(LanrotorAbstractStatus.IdRoot));
            await Host.Until(() => Host.StatusValue(status, "status.firmware_version") != null, "the requested status");
            Assert.Equal(12f, Host.StatusValue(status, "materials.povx_material.paper_width"));
            Assert.Equal("Consecutive", Host.StatusValue(status, "materials.povx_material.paper_type"));
            Assert.Equal("White", Host.StatusValue(status, "materials.povx_material.paper_color"));
            Assert.Equal("TMGO01", Host.StatusValue(status, "info.model_name"));
            Assert.Equal("LT24120042", Host.StatusValue(status, "info.serial_number"));
            Assert.Equal("272", Host.StatusValue(status, "status.firmware_version"));

            // Battery and cabin change on the device before notifications are switched on, so the
            // values checked below must come from the adverts after SetNotify and not from the
            // earlier request.
            device.BatteryPercent = 55;
            device.CabinOpen = true;
            Assert.True(status.SetNotify(LanrotorAbstractStatus.IdRoot, true));
            await Host.Until(() => Equals(Host.StatusValue(status, "notifications.tray_is_open"), true), "the open tray from the adverts");
            // Field types differ: the battery reads back as a decimal and material_left as an int.
            // Each literal has to match that type, or the object comparison fails.
            Assert.Equal(55m, Host.StatusValue(status, "power.battery_percentage"));
            Assert.Equal("0812345", Host.StatusValue(status, "materials.povx_material.order_number"));
            Assert.Equal(8000, Host.StatusValue(status, "materials.povx_material.material_left"));
            status.StopScan();

            printer.ConnectionManager.Disconnect(false);
            await Host.Until(() => !printer.IsConnected && device.Links.Count == 0, "the disconnect");
            // Only the last two recorded states are compared, because the connection phase can
            // raise a varying number of events. The final pair must be ready, then down.
            lock (states) Assert.Equal(new[] { true, false }, states.Skip(states.Count - 2));
            AndroidHost.Radio.SimulatedRadio.Unregister(device);
        }
            [Fact]
        public async Task LinkDroppedByThePrinter_ComesBackWhileTheLinkIsHeld()
        {
            var device = Host.Printer();
            var printer = Host.AppPrinter(device);
            var states = new List<bool>();
            printer.ConnectionManager.ChangedConnectionState += (s, e) => { lock (states) states.Add(e.IsConnected && e.CanSendData); };
            await Host.Connect(printer, device);
            var firstLink = device.Links.Single();

            // DropLinks ends the link from the device side. The token from Host.Connect is still
            // held, so the manager must reconnect, and the reconnection shows as a new link
            // object.
            device.DropLinks();
            await Host.Until(() => device.Links.Count == 1 && device.Links[0] != firstLink && printer.ConnectionManager.CanSendData, "the reconnection");
            // Ready, down, ready again (each link reports connected before it can send).
            lock (states) Assert.Equal(new[] { false, true, false, true }, states.Where((v, i) => i == 0 || v != states[i - 1]));
            // A query over the new link shows that it carries data, beyond the CanSendData flag
            // being set.
            Assert.Equal("TMGO01", await printer.GetModelNameAsync());
            printer.ConnectionManager.Disconnect(false);
            AndroidHost.Radio.SimulatedRadio.Unregister(device);
        }
    }
}
