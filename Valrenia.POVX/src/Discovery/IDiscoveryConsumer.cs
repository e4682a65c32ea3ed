/*
 * Receives a discovery result, for example as a handler's required next step.
 */
namespace Valrenia.POVX.Discovery
{
    public interface IDiscoveryConsumer<TDR> where TDR : IDiscoveryResult
    {
        void Consume(TDR baseResult);
    }
}
