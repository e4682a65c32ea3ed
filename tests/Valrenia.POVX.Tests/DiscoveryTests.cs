/*
 * Drives the discovery pipeline with fakes, where a method produces results, handlers decide what
 * to do with them, and steps turn one result type into another. The first test follows one result
 * from a scan through a step to a handler that detects a printer. The second shows that, among
 * handlers for one type, the first detection wins and later handlers are skipped. It also shows
 * that a result with no handler is dropped without error.
 */
using System.Collections.Generic;
using Valrenia.POVX.Discovery;
using Valrenia.POVX.Printers;
using Xunit;

namespace Valrenia.POVX.Tests
{
    public class DiscoveryTests
    {
        /// <summary>
        /// An empty subclass is all the tests need of the manager.
        /// </summary>
        private sealed class Manager : DiscoveryManager { }

        /// <summary>
        /// Start reports one result synchronously, so discovery finishes inside StartDiscovery.
        /// </summary>
        private sealed class FakeScan : DiscoveryMethod<DummyResult>
        {
            public readonly List<string> Calls = new();
            public FakeScan(IDiscoveryManagerCallback cb) : base(cb) { }
            /// <summary>
            /// The result is reported from within Start, before StartDiscovery returns.
            /// </summary>
            public override void Start() { Calls.Add("start"); OnDiscovery(new DummyResult("AA:01")); }
            public override void Stop() => Calls.Add("stop");
        }

        private sealed class StepResult : IDiscoveryResult
        {
            public string Address;
        }

        /// <summary>
        /// Consumes DummyResults and produces StepResults, re-emitting each address with "/step"
        /// added.
        /// </summary>
        private sealed class Step : DiscoveryProducer<StepResult>, IDiscoveryStep<DummyResult, StepResult>
        {
            public readonly List<string> Consumed = new();
            public Step(IDiscoveryManagerCallback cb) : base(cb) { }
            public void Consume(DummyResult r)
            {
                Consumed.Add(r.Address);
                OnDiscovery(new StepResult { Address = r.Address + "/step" });
            }
        }

        /// <summary>
        /// A minimal printer whose address also serves as its id; the rest is inert.
        /// </summary>
        private sealed class Printer : AbstractPrinter
        {
            /// <summary>
            /// The address is passed as both arguments, so PrinterId equals the address.
            /// </summary>
            public Printer(string address) : base(address, address) { }
            public override IPrinterFamily PrinterFamily => null;
            public override IPrinterModel Model => null;
            public override bool IsConnected => false;
            public override bool IsConnectionStateChanging => false;
            public override bool IsBusy => false;
            public override Printers.Connection.IConnectionManager ConnectionManager => null;
            public override event System.EventHandler<Printers.Connection.ConnectedEventArgs> ConnectionStatusChanged { add { } remove { } }
            public override event System.EventHandler BusyStatusChanged { add { } remove { } }
            public override Printers.Status.IStatus GetStatus() => null;
            public override void StartConnect() { }
            public override void Disconnect() { }
        }

        [Fact]
        public void MethodResultGoesThroughStepToHandlerThatDetectsPrinter()
        {
            var manager = new Manager();
            var scan = new FakeScan(manager);
            var step = new Step(manager);
            var found = new List<IPrinter>();
            manager.DiscoveryPrinter += (s, e) => found.Add(e.Printer);

            manager.AddDiscoveryMethod(scan);
            manager.AddDiscoveryStep(step);
            // Both handlers of the scan ask for the same step, which consumes the result once.
            manager.AddHandler(new DelegateHandler<DummyResult>(r => HandlerResult<DummyResult>.StepRequired(step)));
            manager.AddHandler(new DelegateHandler<DummyResult>(r => HandlerResult<DummyResult>.StepRequired(step)));
            // Turns the step's result into a printer under the stepped address.
            manager.AddHandler(new DelegateHandler<StepResult>(r => HandlerResult<StepResult>.PrinterDetected(new Printer(r.Address))));

            // The whole chain runs synchronously inside StartDiscovery, so StopDiscovery just
            // records "stop".
            manager.StartDiscovery();
            manager.StopDiscovery();

            Assert.Equal(new[] { "start", "stop" }, scan.Calls);
            Assert.Equal(new[] { "AA:01" }, step.Consumed);
            Assert.Equal("AA:01/step", Assert.Single(found).Address);
        }

        [Fact]
        public void FirstDetectingHandlerWinsAndResultWithoutHandlerEndsSilently()
        {
            var manager = new Manager();
            var scan = new FakeScan(manager);
            var found = new List<string>();
            manager.DiscoveryPrinter += (s, e) => found.Add(e.Printer.PrinterId);
            manager.AddDiscoveryMethod(scan);
            manager.StartDiscovery();
            // No handler is registered yet, so the result is dropped without raising anything.
            Assert.Empty(found);

            var later = 0;
            // NoPrinterDetected passes the result on to the next handler in order.
            manager.AddHandler(new DelegateHandler<DummyResult>(r => HandlerResult<DummyResult>.NoPrinterDetected()));
            manager.AddHandler(new DelegateHandler<DummyResult>(r => HandlerResult<DummyResult>.PrinterDetected(new Printer("first"))));
            // Never runs, since the earlier handler has already detected a printer.
            manager.AddHandler(new DelegateHandler<DummyResult>(r => { later++; return HandlerResult<DummyResult>.PrinterDetected(new Printer("second")); }));
            manager.StartDiscovery();

            Assert.Equal(new[] { "first" }, found);
            Assert.Equal(0, later);
        }
    }
}
