/*
 * Pairs a deserialized IPrinter with the uid it was stored under. GetInstance casts the printer
 * and throws InvalidCastException when T doesn't fit.
 */
using Valrenia.POVX.Printers;

namespace Valrenia.POVX.Storage.Model
{
    public class PrinterConnectorDataWrapper
    {
        public PrinterConnectorDataWrapper(IPrinter printer, string uid)
        {            
            Printer = printer;
            Uid = uid;
        }

        public string Uid { get; }

        public IPrinter Printer { get; }

        public T GetInstance<T>()
        {
            return (T)Printer;
        }
    }
}
