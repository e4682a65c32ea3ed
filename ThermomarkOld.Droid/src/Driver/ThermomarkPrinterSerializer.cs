/*
 * Turns a printer into a stored entity and back: Serialize keeps its name, id and connection type
 * and stores its Bluetooth address as UTF-8 bytes, and Deserialize decodes those bytes to build a
 * new printer with its own driver, the application context and the system Bluetooth adapter.
 */
using System.Text;

using Android.App;
using Android.Bluetooth;
using Android.Content;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Storage.Core;
using Valrenia.POVX.Storage.Model;

namespace ThermomarkOld.Droid.Driver
{
    /// <summary>
    /// Stores the printer under its id with the Bluetooth address as data; a restored printer gets
    /// a driver of its own on the application context.
    /// </summary>
    public class ThermomarkPrinterSerializer : IPrinterSerializer
    {
        public PrinterConnectorDataEntity Serialize(IPrinter printer)
        {
            PrinterConnectorDataEntity data = new PrinterConnectorDataEntity();
            data.PrinterName = printer.Name;
            data.Uid = printer.PrinterId;
            data.Data = Encoding.UTF8.GetBytes(printer.Address);
            // The stored entity names the serializer type that wrote it.
            data.SerializerType = GetType().FullName;
            data.ConnectionType = printer.ConnectionType;

            return data;
        }

        public PrinterConnectorDataWrapper Deserialize(PrinterConnectorDataEntity data)
        {
            var context = Application.Context;
            var bluetoothManager = (BluetoothManager)context.GetSystemService(Context.BluetoothService);
            // Same encoding as in Serialize, so the address comes back unchanged.
            var address = Encoding.UTF8.GetString(data.Data);
            var printer = new ThermomarkPrinterDroid(new ThermomarkDriverDroid(context), bluetoothManager.Adapter,
                address, data.PrinterName);

            // The stored Uid goes into the wrapper alongside the rebuilt printer.
            return new PrinterConnectorDataWrapper(printer, data.Uid);
        }
    }
}
