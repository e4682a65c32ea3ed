/*
 * Contract for a printer that can print labels. It offers a connection check, cut distance limits,
 * an async handshake and print preparation. Its print call takes the labels, cut options, the
 * pending handshake task and a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanroTor.Core.Labels;

namespace LanroTor.POVX.Printers.Print
{
    public interface IPrintRequests
    {
        bool IsConnected();

        int GetCutDistance();

        int GetMinCutDistance();

        Task<bool> EnsureHandshakeAsync();

        Task<bool> PrepareForPrintingAsync();

        Task PrintLabelsAsync(bool isDieCut, List<AbstractLabel> labels, bool cutAfter, Task<bool> handshakeTask, CancellationToken cancelToken);
    }
}
