namespace Valrenia.POVX.Discovery
{
    /// <summary>
    /// A discovery method produces results of one type and is started and stopped by the manager.
    /// </summary>
    public interface IDiscoveryMethod<TDR> : IDiscoveryProducer<TDR>, IDiscoveryControl where TDR : IDiscoveryResult
    {
    }
}
