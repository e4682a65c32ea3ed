/*
 * Maps each result type to the single producer that emits it, so handlers can be routed by the
 * type they accept.
 */
namespace Valrenia.POVX.Discovery
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    public class ProducerRegistry
    {
        private readonly ConcurrentDictionary<Type, object> producers = new ConcurrentDictionary<Type, object>();

        public void AddProducer<TDR>(IDiscoveryProducer<TDR> producer) where TDR : IDiscoveryResult
        {
            // Indexer assignment replaces any producer already registered for TDR, so the last one
            // added wins.
            producers[typeof(TDR)] = producer;
        }

        public IDiscoveryProducer<TDR> GetProducer<TDR>() where TDR : IDiscoveryResult
        {
            object produce;
            producers.TryGetValue(typeof(TDR), out produce);
            return (IDiscoveryProducer<TDR>) produce;
        }

        public void AddHandler<TDR>(IDiscoveryHandler<TDR> handler) where TDR : IDiscoveryResult
        {
            // If no producer is registered for TDR, GetProducer returns null and the handler is
            // silently dropped, so producers must be added first.
            GetProducer<TDR>()?.AddHandler(handler);
        }

        public List<Type> GetProduceableResultTypes()
        {
            return new List<Type>(producers.Keys);
        }
    }
}
