/*
 * Builds a BLE printer from a BLE module, shares that module with a new connection manager, takes
 * its display name from the device, and attaches a BLE status object bound to this printer.
 */
using LanroTor.Core.Printers;
using LanroTor.Droid.Printers.Storage;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Connection;
using Valrenia.POVX.Printers.Status;
using Valrenia.POVX.Storage.Core;

namespace LanroTor.Droid.Printers
{
    public class LanrotorAndroidBlePrinter : LanrotorAbstractPrinter
    {
        public override IPrinterSerializer PrinterSerializer { get; } = new LanroTorPrinterSerializer();

        public LanrotorAndroidBlePrinter(LanrotorAndroidBleModule ble) : base(ble, new LanrotorAndroidBleConnectionManager(ble))
        {
            ConnectionType = PrinterConnectionTypeEnum.Ble;
            Name = ble.Device.Name;
            _status = new LanrotorAndroidBleStatus(this);
        }
    }
}
