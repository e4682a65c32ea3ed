/*
 * A discovery source that accepts handlers for its result type.
 */
namespace Valrenia.POVX.Discovery
{
    public interface IDiscoveryProducer<TDR> where TDR : IDiscoveryResult
    {
        void AddHandler(IDiscoveryHandler<TDR> handler);
    }
}
