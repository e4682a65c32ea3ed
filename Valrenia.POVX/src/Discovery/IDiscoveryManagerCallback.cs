/*
 * Dispatcher that drivers receive in InitHandlers: registers typed handlers and takes discovery
 * results with their handlers.
 */
using System.Collections.Generic;

namespace Valrenia.POVX.Discovery
{
    public interface IDiscoveryManagerCallback
    {
        void OnDiscovered<TDR>(TDR discoveryResult, IEnumerable<IDiscoveryHandler<TDR>> handlers) where TDR : IDiscoveryResult;

        void AddHandler<TDR>(IDiscoveryHandler<TDR> handler) where TDR : IDiscoveryResult;
    }
}
