/*
 * A discovery producer that can also be started and stopped, so DiscoveryManager can run it as a
 * method.
 */
namespace Valrenia.POVX.Discovery
{
    public abstract class DiscoveryMethod<TDR> : DiscoveryProducer<TDR>, IDiscoveryMethod<TDR> where TDR : IDiscoveryResult
    {
        protected DiscoveryMethod(IDiscoveryManagerCallback callback) : base(callback)
        {
        }

        public abstract void Start();

        public abstract void Stop();
    }
}
