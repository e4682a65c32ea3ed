/*
 * Coordinates printer discovery. Discovery methods and steps are registered as producers, keyed by
 * the result type they emit. Handlers attach to the producer for their result type, and methods
 * are started and stopped together. When a producer reports a result, OnDiscovered runs its
 * handlers in order. The first handler that yields a printer raises DiscoveryPrinter and ends
 * processing; otherwise each distinct next-step consumer receives the same result. Producers must
 * be registered before handlers for their type, or the registry drops the handler.
 */
namespace Valrenia.POVX.Discovery
{
    using System;
    using System.Collections.Generic;
    using Valrenia.POVX.Event;
    using Valrenia.POVX.Logs;

    /// <summary>
    /// All discovery start from this manager.
    /// <para>Discovery Result/0..n/Methods -> Handler/0..n/Steps -> Printer</para>
    /// </summary>
    public abstract class DiscoveryManager : IDiscoveryManagerCallback
    {
        /// <summary>
        /// Occurs when printer is discovered.
        /// </summary>
        public event EventHandler<DiscoveryPrinterEventArgs> DiscoveryPrinter;

        /// <summary>
        /// One producer per result type; handlers added through AddHandler land in that producer's
        /// handler queue.
        /// </summary>
        protected readonly ProducerRegistry producers = new ProducerRegistry();
        /// <summary>
        /// Only discovery methods are added here, so StartDiscovery and StopDiscovery reach methods
        /// but never steps.
        /// </summary>
        protected readonly List<IDiscoveryControl> methods = new List<IDiscoveryControl>();

        public void AddDiscoveryMethod<TDR>(IDiscoveryMethod<TDR> method) where TDR : IDiscoveryResult
        {
            // A method is both the producer of TDR and a controllable that StartDiscovery will
            // start.
            AddProducer(method);
            AddControllable(method);
        }

        public void AddDiscoveryStep<TIR, TFR>(IDiscoveryStep<TIR, TFR> step)
            where TIR : IDiscoveryResult where TFR : IDiscoveryResult
        {
            // A step is registered only as the producer of its output type TFR, so handlers for
            // TFR attach to it; it is never started or stopped here.
            AddProducer<TFR>(step);
        }

        protected void AddControllable(IDiscoveryControl control)
        {
            methods.Add(control);
        }

        protected void AddProducer<TDR>(IDiscoveryProducer<TDR> producer) where TDR : IDiscoveryResult
        {
            producers.AddProducer(producer);
        }

        public void AddHandler<TDR>(IDiscoveryHandler<TDR> handler) where TDR : IDiscoveryResult
        {
            producers.AddHandler(handler);
        }

        /// <summary>
        /// Start discovery.
        /// </summary>
        public void StartDiscovery()
        {
            PLog.VTM("Discovery started");
            foreach (var method in methods)
            {
                method.Start();
            }
        }

        public void StopDiscovery()
        {
            foreach (var method in methods)
            {
                method.Stop();
            }

            PLog.VTM("Discovery stopped");
        }

        public virtual void OnDiscovered<TDR>(TDR discoveryResult, IEnumerable<IDiscoveryHandler<TDR>> handlers) where TDR : IDiscoveryResult
        {
            PLog.VTM("");
            var consumers = new List<IDiscoveryConsumer<TDR>>();

            foreach (var handler in handlers)
            {
                var result = handler.Handle(discoveryResult);
                if (result.Printer != null)
                {
                    DiscoveryPrinter?.Invoke(this, new DiscoveryPrinterEventArgs(result.Printer));
                    // Returning here skips the remaining handlers and every collected next step,
                    // so the first printer found ends processing of this result.
                    return;
                }

                if (result.NextStep != null)
                {
                    consumers.Add(result.NextStep);
                }
            }

            // handled by every handler, discovery ended
            if (consumers.Count == 0)
            {
                return;
            }

            // Consumers are deduplicated by runtime type, so only the first of each class, in
            // handler order, consumes the result. For example, with consumers A1, B1 and A2, where
            // A1 and A2 share a class, A1 and B1 consume and A2 is skipped.
            var consumedTypes = new HashSet<Type>();
            foreach (var consumer in consumers)
            {
                if (!consumedTypes.Contains(consumer.GetType()))
                {
                    consumedTypes.Add(consumer.GetType());
                    consumer.Consume(discoveryResult);
                }
            }
        }
    }
}
