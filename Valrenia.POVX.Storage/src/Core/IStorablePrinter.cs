/*
 * Lets a printer expose the serializer that converts it for storage.
 */
using Valrenia.POVX.Printers;

namespace Valrenia.POVX.Storage.Core
{
    public interface IStorablePrinter
    {
        IPrinterSerializer PrinterSerializer { get; }
    }
}
