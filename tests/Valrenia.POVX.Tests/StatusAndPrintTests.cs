/*
 * Covers status trees, print-job logging, print layout and value restrictions. Status builders
 * produce immutable snapshots; rebuilding after a change yields a new root, and events are raised
 * on the old snapshot's nodes. A print job reads the printer's status tree, so its log entry can
 * be checked line by line. PrintConfig lays out pages, copies and dividers as one sequence of
 * elements, with millimetres converted to pixels. Restrictions accept or reject values by range,
 * step, option list or length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Logs.Models;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Config;
using Valrenia.POVX.Printers.Print;
using Valrenia.POVX.Printers.Status;
using Xunit;

namespace Valrenia.POVX.Tests
{
    /// <summary>
    /// Shares the AppLogs collection so its log set-up cannot overlap with LogsTests.
    /// </summary>
    [Collection("AppLogs")]
    public class StatusAndPrintTests
    {
        /// <summary>
        /// Records each id passed to SetNotify, so the test can see what the print job subscribes
        /// to.
        /// </summary>
        private sealed class Status : IStatus
        {
            public IStatusMap Root { get; set; }
            public readonly List<string> Notified = new();
            public bool SetNotify(string id, bool notify) { Notified.Add(id); return true; }
            public bool RequestUpdate(string id) => false;
            public bool CancelUpdate(string id) => false;
        }

        private sealed class Printer : AbstractPrinter
        {
            public readonly Status Status = new();
            /// <summary>
            /// The id "AA:BB|TMGO 1" is the one expected in the job log's printer address line.
            /// </summary>
            public Printer() : base("AA:BB", "AA:BB|TMGO 1") { Name = "TMGO 1"; }
            public override IPrinterFamily PrinterFamily => null;
            public override IPrinterModel Model => null;
            public override bool IsConnected => true;
            public override bool IsConnectionStateChanging => false;
            public override bool IsBusy => false;
            public override Printers.Connection.IConnectionManager ConnectionManager => null;
            public override event EventHandler<Printers.Connection.ConnectedEventArgs> ConnectionStatusChanged { add { } remove { } }
            public override event EventHandler BusyStatusChanged { add { } remove { } }
            public override IStatus GetStatus() => Status;
            public override void StartConnect() { }
            public override void Disconnect() { }
        }

        [Fact]
        public void StatusTreeSnapshotsStayImmutableAndUpdatesRaiseEvents()
        {
            var printer = new Printer();
            var root = new StatusMapBuilder(printer, "root");
            var materials = new StatusArrayBuilder(printer, "materials");
            var material = new StatusMapBuilder(printer, "materials.0");
            var order = new StatusFieldBuilder<string>(printer, "order_number", true);
            var battery = new StatusFieldBuilder<decimal?>(printer, "battery", true);
            root.AddNode("materials", materials);
            root.AddNode("battery", battery.SetValue(40m));
            materials.AddNode(material);
            material.AddNode("order_number", order.SetValue("A-1"));

            // Build() gives the first snapshot; Build(true) is used for later rebuilds.
            var first = (IStatusMap)root.Build();
            var updates = new List<string>();
            first.MapUpdated += (s, e) => updates.Add("map");
            var firstBattery = (IStatusField)first.Items["battery"];
            firstBattery.FieldUpdated += (s, e) => updates.Add("battery=" + e.UpdatedField.Value.Value);

            // A rebuild with no changes returns the very same snapshot.
            Assert.Same(first, root.Build(true));
            battery.SetValue(55m);
            // After one field changes, the rebuild gives a new root.
            var second = (IStatusMap)root.Build(true);

            Assert.NotSame(first, second);
            // The old snapshot keeps 40; only the new one shows 55.
            Assert.Equal(40m, firstBattery.Value.Value);
            Assert.Equal(55m, ((IStatusField)second.Items["battery"]).Value.Value);
            // The unchanged materials subtree is shared between the snapshots.
            Assert.Same(first.Items["materials"], second.Items["materials"]);
            // The field's event comes first, then its map's, both raised on the old snapshot's
            // nodes.
            Assert.Equal(new[] { "battery=55", "map" }, updates);

            var removed = new List<string>();
            ((IStatusNode)second.Items["battery"]).NodeRemoved += (s, e) => removed.Add(e.RemovedNodeId);
            // Marking the field removed drops it on the next build and raises NodeRemoved on the
            // previous node.
            battery.SetRemoved(true);
            var third = (IStatusMap)root.Build(true);
            Assert.Equal(new[] { "battery" }, removed);
            Assert.False(third.Items.ContainsKey("battery"));

            var leaves = new Dictionary<string, StatusNodeBuilder>();
            // With these flags only the leaf under materials is listed, keyed by its own id.
            root.ListSubtreeNodes(leaves, "materials", false, true);
            Assert.Equal(new[] { "order_number" }, leaves.Keys);
        }

        [Fact]
        public void PrintJobLogModelIsSavedAndReadBackAsLastJob()
        {
            AppLogsManager.InitApplicationLogs(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "povx-pj-" + Guid.NewGuid().ToString("N")));
            var printer = new Printer();
            var root = new StatusMapBuilder(printer, "root");
            var materials = new StatusArrayBuilder(printer, "materials");
            var material = new StatusMapBuilder(printer, "materials.0");
            var order = new StatusFieldBuilder<string>(printer, "order_number", true);
            root.AddNode("materials", materials);
            materials.AddNode(material);
            material.AddNode("order_number", order);
            // The job reads the printer's tree through GetStatus, so Root must be set first.
            printer.Status.Root = (IStatusMap)root.Build();

            // The job is made before the order number is set, yet the log shows M-778 after the
            // rebuild.
            var job = new PrintJob(printer);
            order.SetValue("M-778");
            root.Build(true);
            job.SetFirmwareVersion("FW 2.14");
            job.SetPrintParameters(1, 2, 0.5f, SplitLineEnum.Cut, 2, SplitLineEnum.None, true, false, false, true, null, false);
            // The package bytes 1 and 2 are written as Base64, which gives "AQI=".
            job.SetPackages(new object[] { new { Data = new byte[] { 1, 2 } } });
            AppLogsManager.SaveLogModelToLog(job);

            var lines = AppLogsManager.GetLastPrinterJobInfo();
            Assert.EndsWith("PrinterJob:: " + job.Id, lines[0]);
            Assert.Contains(lines, l => l.EndsWith("Printer Address: AA:BB|TMGO 1"));
            Assert.Contains(lines, l => l.EndsWith("FW Version id: FW 2.14"));
            Assert.Contains(lines, l => l.EndsWith("Device MaterialID: M-778"));
            Assert.Contains(lines, l => l.Contains("splitLineSub: Cut, copy: 2"));
            Assert.Contains(lines, l => l.Contains("AQI="));
            Assert.DoesNotContain(lines, l => l.Contains("Exception message"));
            // The job asked for notifications on the material's order number under this id.
            Assert.Contains("materials.povx_material.order_number", printer.Status.Notified);
        }

        [Fact]
        public void PrintConfigLaysOutDividersPagesAndCopies()
        {
            var config = PrintConfig.New()
                .SetPagesCount(2, SplitLineEnum.Dashed)
                .SetCopiesCount(2, SplitLineEnum.Solid)
                .SetDividerAfter(SplitLineEnum.Cut)
                .SetOffsetsMm(1.5f, 0)
                .Build();

            // 2 pages times 2 copies give 4 pages plus 5 dividers, which is 9 elements: D P D P D
            // P D P D.
            Assert.Equal(9, config.GetElementsCount());
            // Each copy repeats the page order 0, 1.
            Assert.Equal(new[] { 0, 1, 0, 1 }, config.PageOrder);
            Assert.Equal(new[] { SplitLineEnum.Cut, SplitLineEnum.Dashed, SplitLineEnum.Solid, SplitLineEnum.Dashed, SplitLineEnum.Cut }, config.Dividers);
            // Element 4 is the third divider, the Solid one between copies.
            Assert.True(config.IsDivider(4));
            Assert.Equal(SplitLineEnum.Solid, config.GetDividerAtElement(4));
            // Element 7 is the second page of the second copy.
            Assert.Equal(1, config.GetPageIndexAtElement(7));
            // Index 9 lies past the last element, so no divider is found there.
            Assert.Equal(SplitLineEnum.None, config.GetDividerAtElement(9));
            // 1.5 mm becomes 12 pixels, which is 8 pixels per millimetre.
            Assert.Equal(12, config.ConverterConfig.XOffset);

            // Die-cut jobs keep only cut dividers; custom dividers carry their size in pixels.
            var dieCut = PrintConfig.New(true).SetPagesCount(2, SplitLineEnum.Dashed).SetCopiesCount(2, SplitLineEnum.Cut).Build();
            // In die-cut mode the Dashed dividers become None and only the Cut ones stay.
            Assert.Equal(new[] { SplitLineEnum.Cut, SplitLineEnum.None, SplitLineEnum.Cut, SplitLineEnum.None, SplitLineEnum.None }, dieCut.Dividers);
            var custom = PrintConfig.New().SetPagesCount(3, new[] { SplitLineEnum.Solid, SplitLineEnum.Cut }, new[] { 2f, 0.5f }).Build();
            // 2 mm becomes 16 pixels and 0.5 mm becomes 4; the first and last dividers have size
            // 0.
            Assert.Equal(new[] { 0, 16, 4, 0 }, custom.DivSizes);

            Assert.Throws<ArgumentException>(() => PrintConfig.New().SetPagesCount(0));
            // Three pages need two between-page dividers, but one is given.
            Assert.Throws<ArgumentException>(() => PrintConfig.New().SetPagesCount(3, new[] { SplitLineEnum.Cut }, new[] { 1f }));
            Assert.Throws<ArgumentException>(() => PrintConfig.New().SetMargins(-1, 0));
        }

        [Theory]
        [InlineData(unchecked((int)0xFFFF0000), 15, false)] // red is lighter than 15%
        [InlineData(unchecked((int)0xFF0000FF), 15, true)]  // blue is darker than 15%
        [InlineData(unchecked((int)0xFFFFFFFF), 70, false)]
        [InlineData(unchecked((int)0xFF000000), 70, true)]
        public void ThresholdWeighsRedGreenBlueOfArgbPixels(int pixel, int percent, bool black)
        {
            var converter = new PrintConfig.ImageConverterConfig(0, 0, 0, 0, percent, false);
            // Red and blue of full strength fall on different sides of 15%, so the channels weigh
            // differently.
            Assert.Equal(black, converter.IsBelowThreshold(pixel));
        }

        [Fact]
        public void CompletionCountsPagesAndCopiesOverElements()
        {
            // 3 pages times 2 copies give 6 pages and 7 dividers, which is 13 elements.
            var config = PrintConfig.New().SetPagesCount(3).SetCopiesCount(2).Build();
            var c = config.CompletionFromInt(8);
            // The first 8 elements, D P D P D P D P, hold 4 pages and 4 dividers, and a divider
            // comes next.
            Assert.Equal((4, 2, 1, 4, true), (c.CompletedPages, c.CurrentCopy, c.CopiesCompleted, c.CompletedDividers, c.IsDividerNext));
            // Copy 2 has finished its first page, so its second page is the current one.
            Assert.Equal(2, c.CurrentPageOfCopy);
            var done = config.CompletionFromInt(13);
            Assert.True(done.IsCompleted && done.AllPagesCompleted);
            // At 13 every element is done, ending on copy 2, page 3.
            Assert.Equal((2, 3), (done.CurrentCopy, done.CurrentPageOfCopy));
            // 14 exceeds the 13 elements.
            Assert.Throws<ArgumentException>(() => config.CompletionFromInt(14));
        }

        [Fact]
        public void RestrictionsAcceptOnlyFittingValues()
        {
            var range = new MinMaxIntRestriction(10, 100, 20, 10);
            // 30 lies on the step of 10 counted from 10, while 35 does not.
            Assert.True(range.Fits(30));
            Assert.False(range.Fits(35));
            Assert.Throws<ArgumentException>(() => range.ThrowIfViolates(110));

            var options = new OptionsRestriction<LanguageEnum>(new[] { LanguageEnum.English, LanguageEnum.German }, LanguageEnum.English);
            Assert.False(options.Fits(LanguageEnum.French));
            // The default must be one of the options.
            Assert.Throws<ArgumentException>(() => new OptionsRestriction<int>(new[] { 1, 2 }, 3));

            var text = new TextRestriction("", 4);
            Assert.True(text.Fits(""));
            // Empty text fits, but null does not.
            Assert.False(text.Fits(null));
            // Five characters exceed the limit of 4.
            Assert.Throws<ArgumentException>(() => text.ThrowIfViolates("12345"));
        }
    }
}
