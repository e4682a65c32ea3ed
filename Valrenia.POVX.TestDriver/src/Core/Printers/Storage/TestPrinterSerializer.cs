/*
 * Converts a test printer to and from its stored entity: Serialize records the name, the combined
 * PrinterId as Uid and this serializer's full type name, and Deserialize rebuilds the printer on
 * the current synchronization context.
 */
using Valrenia.POVX.Printers;
using Valrenia.POVX.Storage.Core;
using Valrenia.POVX.Storage.Model;
using Valrenia.POVX.TestDriver.Printers;

namespace Valrenia.POVX.TestDriver.Core.Printers.Storage
{
    public class TestPrinterSerializer : IPrinterSerializer
    {
        public PrinterConnectorDataEntity Serialize(IPrinter printer)
        {
            var r = new PrinterConnectorDataEntity
            {
                PrinterName = printer.Name,
                Uid = printer.PrinterId,
                SerializerType = GetType().FullName
            };

            return r;
        }

        public PrinterConnectorDataWrapper Deserialize(PrinterConnectorDataEntity data)
        {
            // Uid is "address|name" (the PrinterId), so the address is the part before "|name".
            var p = new TestPrinter(data.PrinterName, data.Uid.Substring(0, data.Uid.Length - data.PrinterName.Length - 1), System.Threading.SynchronizationContext.Current);
            var r = new PrinterConnectorDataWrapper(p, data.Uid);

            return r;
        }
    }
}
