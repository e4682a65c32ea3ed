/*
 * Wires an app-style discovery manager to the test driver and a dummy discovery channel, so that a
 * dummy result becomes a listed TestPrinter. It then reads that printer's status fields, both
 * through an update request and through notification ticks. A second test shows that error tags in
 * page metadata put a job into the matching error state. Status values arrive asynchronously and
 * are polled with Wait.Until.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Valrenia.POVX.Discovery;
using Valrenia.POVX.Printers.Print;
using Valrenia.POVX.Printers.Status;
using Valrenia.POVX.TestDriver.Drivers;
using Valrenia.POVX.TestDriver.Printers;
using Xunit;

namespace Valrenia.POVX.Printers.Tests
{
    public class TestDriverTests
    {
        /// <summary>The app's discovery manager (DroidDiscoveryManager) without its Bluetooth methods.</summary>
        private sealed class AppDiscoveryManager : DiscoveryManager { }

        /// <summary>The dummy discovery channel, finding the simulated printers it is told of.</summary>
        private sealed class SimulatedDummyDiscovery : DummyDiscovery
        {
            public SimulatedDummyDiscovery(IDiscoveryManagerCallback cb, SynchronizationContext context) : base(cb, context) { }
            public void Find(DummyResult result) => OnDiscovery(result);
        }

        /// <summary>
        /// Returns null while the field or its value is not there yet, so polling can wait for it.
        /// </summary>
        private static object Value(IStatus status, string map, string field)
        {
            var node = ((IStatusMap)status.Root.Items[map]).Items[field] as IStatusField;
            return node?.Value?.Value;
        }

        [Fact]
        public async Task DummyResultBecomesTestPrinterWithStatusValues()
        {
            // Gives the discovery and driver a single worker thread for their posted callbacks.
            var context = new MainThreadContext();
            var discovery = new AppDiscoveryManager();
            var dummy = new SimulatedDummyDiscovery(discovery, context);
            discovery.AddDiscoveryMethod(dummy);
            // The driver registers its handlers on the manager, which turn dummy results into
            // TestPrinters.
            new TestPovXDriver(context).InitHandlers(discovery);
            var printers = new PrinterManager();
            discovery.DiscoveryPrinter += (s, e) => printers.OnPrinterDiscovered(e.Printer);
            var listed = new TaskCompletionSource<IPrinter>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Single throws if more than one printer is added at once.
            printers.PrinterListChanged += (s, e) => listed.TrySetResult(e.PrintersAdded.Single());

            discovery.StartDiscovery();
            dummy.Find(new DummyResult("D0:00:00:01", true, "switch_battery_types"));
            var printer = (TestPrinter)await listed.Task.WaitAsync(Wait.Limit);
            // The name takes the address's first group ("D0"), the id joins address and name with
            // "|", and the true argument turns on the manual cutter.
            Assert.Equal(("TestPrinter D0", "D0:00:00:01|TestPrinter D0", true), (printer.Name, printer.PrinterId, printer.ManualCutter));
            Assert.Same(printer, printers.FindPrinterById(printer.PrinterId));

            var status = printer.GetStatus();
            // RequestUpdate only starts the read, so the vendor name is polled for.
            Assert.True(status.RequestUpdate("info"));
            await Wait.Until(() => "VairCutForTest".Equals(Value(status, "info", "vendor_name")), "vendor name");
            Assert.Equal("0123456789", Value(status, "info", "serial_number"));

            // The first notify tick brings the staged battery value, later ticks the simulated ones.
            Assert.True(status.SetNotify("power", true));
            await Wait.Until(() => Value(status, "power", "battery_percentage") != null, "battery value");
            // The first value is the staged 99; later ticks bring simulated values at or below 80.
            Assert.Equal(99m, Value(status, "power", "battery_percentage"));
            await Wait.Until(() => (decimal?)Value(status, "power", "battery_percentage") <= 80m, "simulated battery value");
            Assert.Contains(Value(status, "power", "battery_type"), new[] { "NoBattery", "DryBattery", "LiBattery" });
            // Stops the notify ticks started above.
            status.SetNotify("power", false);
        }

        [Theory]
        [InlineData("throw_NoMaterial", "NoMaterial", PrintJobState.ERROR)]
        [InlineData("throw_CutError", "CutError", PrintJobState.ERROR)]
        [InlineData("throw_PrintCanceled", "PrintCanceled", PrintJobState.ERROR_CANCELED)]
        public async Task PageMetadataSimulatesPrinterError(string metadata, string errorId, PrintJobState state)
        {
            var manager = new TestPrinter("TestPrinter E1", "E1:00:00:01").GetPrintManager();
            var id = PrintJobID.NewId();
            // Matches the first status with any job in an error state.
            var failed = PrintQueueTests.Next(manager, q => q.Queue.Any(j => j.ErrorState != null));

            PrintQueueTests.SendTwoPageJob(manager, id, metadata);

            var job = (await failed).Queue.Single();
            // NoMaterial and CutError give ERROR, while PrintCanceled gives ERROR_CANCELED.
            Assert.Equal((id, state, errorId), (job.Id, job.State, job.ErrorState.ErrorId));
            // A failed job stays in the queue until it is cancelled.
            manager.CancelJob(id);
            Assert.True(manager.GetQueueStatus().Queue.Count == 0);
        }
    }
}
