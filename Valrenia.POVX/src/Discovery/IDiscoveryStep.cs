namespace Valrenia.POVX.Discovery
{
    /// <summary>
    /// A discovery step consumes an intermediate result and produces a further one.
    /// </summary>
    public interface IDiscoveryStep<TIR, TFR> : IDiscoveryConsumer<TIR>, IDiscoveryProducer<TFR>
        where TIR : IDiscoveryResult where TFR : IDiscoveryResult
    {
    }
}
