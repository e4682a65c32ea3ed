/*
 * Holds the handlers for one result type. Each result a subclass reports through OnDiscovery is
 * passed to the manager callback together with those handlers, which the manager runs in the order
 * they were added.
 */
namespace Valrenia.POVX.Discovery
{
    using System.Collections.Concurrent;

    public abstract class DiscoveryProducer<TDR>
        : IDiscoveryProducer<TDR>
        where TDR : IDiscoveryResult
    {
        protected readonly IDiscoveryManagerCallback discoveryCallback;
        /// <summary>
        /// A concurrent queue lets handlers be added while another thread reads them.
        /// </summary>
        protected readonly ConcurrentQueue<IDiscoveryHandler<TDR>> discoveryHandlers = new ConcurrentQueue<IDiscoveryHandler<TDR>>();

        /// <summary>
        /// Hides default constructor
        /// </summary>
        protected DiscoveryProducer(IDiscoveryManagerCallback callback)
        {
            discoveryCallback = callback;
        }

        public virtual void AddHandler(IDiscoveryHandler<TDR> handler)
        {
            discoveryHandlers.Enqueue(handler);
        }

        protected virtual void OnDiscovery(TDR discoveryResult)
        {
            discoveryCallback.OnDiscovered<TDR>(discoveryResult, discoveryHandlers);
        }
    }
}
