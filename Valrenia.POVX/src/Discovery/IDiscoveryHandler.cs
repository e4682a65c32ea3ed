/*
 * Inspects a discovery result and returns a HandlerResult; DelegateHandler wraps a delegate.
 */
namespace Valrenia.POVX.Discovery
{
    public interface IDiscoveryHandler<TDR> where TDR : IDiscoveryResult
    {
        HandlerResult<TDR> Handle(TDR discoveryResult);
    }
}
