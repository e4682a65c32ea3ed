/*
 * Converts a printer into its stored entity, and turns a stored entity back into a wrapper.
 */
using Valrenia.POVX.Storage.Model;
using Valrenia.POVX.Printers;

namespace Valrenia.POVX.Storage.Core
{
    public interface IPrinterSerializer
    {
        PrinterConnectorDataEntity Serialize(IPrinter  printer);
        PrinterConnectorDataWrapper Deserialize(PrinterConnectorDataEntity data);
    }
}
