using Valrenia.POVX.Core;
using Valrenia.POVX.Core.Network;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Jobs;

namespace Valrenia.POVX.Storage.Core
{
    /// <summary>
    /// Implemented by printers that supply their own serializer for storage.
    /// </summary>
    public interface IStorablePrinter
    {
        IPrinterSerializer PrinterSerializer { get; }
    }
}
