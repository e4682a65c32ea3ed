/*
 * Converts BLE printers to and from stored connector records, keeping the name, the address as
 * Uid, the serializer type and the connection type.
 */
using LanroTor.Droid.Printers;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Storage.Core;
using Valrenia.POVX.Storage.Model;

namespace LanroTor.Droid.Printers.Storage
{
    public class LanroTorPrinterSerializer : IPrinterSerializer
    {
        public PrinterConnectorDataEntity Serialize(IPrinter printer)
        {
            PrinterConnectorDataEntity data = new PrinterConnectorDataEntity();
            data.PrinterName = printer.Name;
            data.Uid = printer.Address;
            // Storing the full type name records which serializer can read the entry back.
            data.SerializerType = GetType().FullName;
            data.ConnectionType = printer.ConnectionType;

            return data;
        }

        public PrinterConnectorDataWrapper Deserialize(PrinterConnectorDataEntity data)
        {
            PrinterConnectorDataWrapper printerWrapper = null;
            // Only BLE records are rebuilt. Any other connection type yields null.
            if (data.ConnectionType == PrinterConnectionTypeEnum.Ble)
            {
                LanrotorAndroidBleModule bleModule = new LanrotorAndroidBleModule(data.Uid);
                LanrotorAndroidBlePrinter printer = new LanrotorAndroidBlePrinter(bleModule);
                // Falls back to the stored name when the device reports a null or empty name.
                if (string.IsNullOrEmpty(bleModule.Device?.Name))
                    printer.SetDeviceNameFromStorage(data.PrinterName);
                printerWrapper = new PrinterConnectorDataWrapper(printer, data.Uid);
            }
            return printerWrapper;
        }
    }
}
