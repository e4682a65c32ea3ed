using Valrenia.POVX.Discovery;
using LanroTor.Core.Printers;
using LanroTor.Core.Printers.Responses;

namespace LanroTor.Core.Drivers
{
    /// <summary>
    /// Abstract lanrotorDiscovery handler
    /// </summary>
    /// <typeparam name="TDR"></typeparam>
    public abstract class LanroTorDiscoveryHandler<TDR> : IDiscoveryHandler<TDR>
        where TDR : IDiscoveryResult
    {
        /// <summary>
        /// Handle connection with the discovered printer.
        /// </summary>
        /// <param name="discoveryResult"></param>
        /// <returns></returns>
        public virtual HandlerResult<TDR> Handle(TDR discoveryResult)
        {
            // The base handler handles nothing and returns null. Subclasses override Handle to
            // connect to the printer that was found.
            return null;
        }
    }
}
