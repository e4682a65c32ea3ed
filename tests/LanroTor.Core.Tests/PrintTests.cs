/*
 * Drives the Lanrotor print path against a simulated module and checks what reaches it: the order
 * of command names, the SG bitmap payloads decoded back into dot columns, the serial and checksum
 * trailer of each SG, and how DS replies turn into resends or PrintException error ids.
 * DecodeColumns and AssertSerialAndChecksum read the SG byte layout the tests rely on: ASCII width
 * and height fields, a compressed payload from byte 26, and a seven-byte trailer. Further tests
 * cover the command queue's merging and serial numbering, the run-length compressor and the bitmap
 * converter's dark-pixel threshold.
 */
using System.Collections.Concurrent;
using LanroTor.Core.Commands;
using LanroTor.Core.Commands.Compress;
using LanroTor.Core.Labels;
using LanroTor.Core.Utils;
using Valrenia.POVX.Printers.Data;
using Valrenia.POVX.Printers.Print;
using Valrenia.POVX.Printers.Print.Errors;
using Xunit;

namespace LanroTor.Core.Tests
{
    public class PrintTests
    {
        // Columns 0-9 repeat one run (copies), 10-19 stripe every 4 dots (raw), 20-59 a diagonal (runs).
        private static bool Dark(int x, int y) => x < 10 ? y < 20 : x < 20 ? (y / 4) % 2 == 0 : y == x;

        /// <summary>Unpacks the SG payloads the way the printer reads them: AA AA copy, AA 55 runs, else raw bytes.</summary>
        internal static List<bool[]> DecodeColumns(IEnumerable<AbstractCommand> sent)
        {
            // Shared across all SGs, so an AA AA copy at the start of one SG repeats the last
            // column of the previous SG.
            var columns = new List<bool[]>();
            foreach (var sg in sent.Where(c => c.Name == "SG").Select(c => c.Data))
            {
                // The width field, four ASCII digits at offset 14, is the number of dots in each
                // column; the height field at offset 19 is the number of columns, so "0064,0011"
                // is 11 columns of 64 dots.
                int w = int.Parse(System.Text.Encoding.ASCII.GetString(sg, 14, 4));
                int h = int.Parse(System.Text.Encoding.ASCII.GetString(sg, 19, 4));
                // The payload runs from byte 26 up to the seven-byte trailer that holds serial and
                // checksum.
                var d = sg[26..^7];
                // Read position in the payload; each branch below moves it past exactly the bytes
                // of its own column.
                int p = 0;
                for (int c = 0; c < h; c++)
                {
                    var col = new List<bool>();
                    // A copy marker takes two bytes and carries no dot data.
                    if (d[p] == 0xAA && d[p + 1] == 0xAA) { col.AddRange(columns[^1]); p += 2; }
                    else if (d[p] == 0xAA && d[p + 1] == 0x55)
                    {
                        p += 2;
                        // Runs are read until the column holds at least w dots.
                        while (col.Count < w)
                        {
                            byte b = d[p++];
                            // The low seven bits give the run length, and 0x7F escapes to 127 plus
                            // the low seven bits of the next byte; for example, 7F 49 gives 127 +
                            // 73 = 200 dots. The high bit of the first byte makes the run dark.
                            int len = (b & 0x7F) == 0x7F ? 127 + (d[p++] & 0x7F) : b & 0x7F;
                            col.AddRange(Enumerable.Repeat(b >= 0x80, len));
                        }
                    }
                    else
                    {
                        // Raw columns are w/8 bytes, most significant bit first, so w has to be a
                        // multiple of 8 for p to stay aligned.
                        for (int i = 0; i < w; i++)
                            col.Add((d[p + i / 8] & (0x80 >> (i % 8))) != 0);
                        p += w / 8;
                    }
                    columns.Add(col.ToArray());
                }
            }
            return columns;
        }

        /// <summary>
        /// Checks the SG trailer: the serial sits seven bytes from the end, then the checksum,
        /// which is the payload byte sum plus the serial. That sum is split into a high byte with
        /// bit 7 set and a low byte, so a sum of 0x0123 gives 0x81 and 0x23.
        /// </summary>
        internal static void AssertSerialAndChecksum(byte[] sg, byte serial)
        {
            int sum = sg[26..^7].Sum(b => b) + serial;
            Assert.Equal(serial, sg[^7]);
            Assert.Equal((byte)((sum >> 8) | 0x80), sg[^5]);
            Assert.Equal((byte)sum, sg[^3]);
        }

        [Fact]
        public async Task DieCutPrint_SendsBitmapBitsAsCompressedSgWithSerialAndChecksum()
        {
            var module = new SimModule();
            var printer = new SimPrinter(module);
            // 60 columns of 64 dots each, matching the counts asserted below.
            var bitmap = new SimBitmap(60, 64, Dark);

            await printer.Print(new AbstractBitmap[] { bitmap }, 0, 0, 0f, SplitLineEnum.None, 1, SplitLineEnum.None,
                false, false, false, true, true, false);

            // The bitmap goes out as a single SG between the setup commands and the closing XT.
            Assert.Equal(new[] { "DB", "WO", "DT", "DS", "WO", "DS", "DT", "SG", "XT" }, module.Names);
            // Index 7 is that SG, the first after setup, so its serial is 1.
            AssertSerialAndChecksum(module.Sent[7].Data, 1);
            var columns = DecodeColumns(module.Sent);
            Assert.Equal(60, columns.Count);
            // Dot i of column x is bitmap row 63 - i, so each column is sent from the bottom row
            // up.
            for (int x = 0; x < 60; x++)
                for (int i = 0; i < 64; i++)
                    Assert.Equal(Dark(x, 63 - i), columns[x][i]);
        }
    
        [Fact]
        public async Task ConsecutivePrint_CutLinesBecomeXtAndRestartTheSerials()
        {
            var module = new SimModule();
            var printer = new SimPrinter(module);

            await printer.Print(new AbstractBitmap[] { new SimBitmap(100, 64, Dark) }, 0, 0, 0f, SplitLineEnum.NoLine, 2,
                SplitLineEnum.DotLine, true, false, false, true, null, false);

            var names = module.Names.ToList();
            Assert.Equal(new[] { "DB", "WO", "DT", "DS", "DS" }, names.Take(5));
            Assert.Equal("XT", names[^1]);
            // Cut lines become XT commands, so more than the closing XT is expected.
            Assert.True(names.Count(n => n == "XT") >= 2);
            byte serial = 0;
            // Every command after the five setup commands must be an SG or an XT; serials count
            // from 1 again after each XT.
            foreach (var command in module.Sent.Skip(5))
            {
                if (command.Name == "XT") { serial = 0; continue; }
                AssertSerialAndChecksum(command.Data, ++serial);
            }
        }

        [Fact]
        public async Task PrintManagerJob_CutDividerBecomesXtOneCutDistanceOn()
        {
            var module = new SimModule();
            var manager = new SimPrinter(module).GetPrintManager();
            var id = PrintJobID.NewId();
            // Asynchronous continuations keep the awaiting test off the thread that raises
            // QueueStatusChanged.
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            manager.QueueStatusChanged += (s, e) =>
            {
                // The job counts as done once something was sent and the manager no longer reports
                // a status for its id.
                if (module.Names.Any() && manager.GetJobStatus(id) == null)
                    done.TrySetResult(true);
            };

            // Two 192-by-64 pages with a cut between them; each page goes out as 64 columns.
            manager.InitPrintJob(id, PrintConfig.New().SetPagesCount(2, SplitLineEnum.Cut).Build());
            manager.AddRasterPage(id, 0, PatternImageSource.TopBottomEdges(192, 64));
            manager.AddRasterPage(id, 1, PatternImageSource.TopBottomEdges(192, 64));

            Assert.Same(done.Task, await Task.WhenAny(done.Task, Task.Delay(10000)));
            var sent = module.Sent.Select(c => c.Name == "SG" ? "SG:" + System.Text.Encoding.ASCII.GetString(c.Data, 19, 4) : c.Name);
            // The cut after page 1 is placed 60 columns into page 2. Page 2 is therefore split
            // into SGs of 60 and 4 columns with the XT between them.
            Assert.Equal(new[] { "WO", "SG:0064", "WO", "SG:0060", "XT", "SG:0004", "WO" }, sent);
        }

        [Fact]
        public async Task PrintManagerJob_PrinterFaultBlocksTheJobInsteadOfRetrying()
        {
            // Type code 0x07 makes the module report a fault; on a direct print the theory below
            // expects a LanrotorException for it.
            var module = new SimModule { TypeCode = 0x07 };
            var manager = new SimPrinter(module).GetPrintManager();
            var id = PrintJobID.NewId();
            var blocked = new TaskCompletionSource<QueueStatus>(TaskCreationOptions.RunContinuationsAsynchronously);
            manager.QueueStatusChanged += (s, e) =>
            {
                if (e.QueueStatus.Queue.Any(j => j.ErrorState != null))
                    blocked.TrySetResult(e.QueueStatus);
            };

            manager.InitPrintJob(id, PrintConfig.New().SetPagesCount(1, SplitLineEnum.Cut).Build());
            manager.AddRasterPage(id, 0, PatternImageSource.TopBottomEdges(192, 64));

            Assert.Same(blocked.Task, await Task.WhenAny(blocked.Task, Task.Delay(10000)));
            // Exactly one queued job, and it carries UnknownError.
            Assert.Equal((id, "UnknownError"), blocked.Task.Result.Queue.Select(j => (j.Id, j.ErrorState.ErrorId)).Single());
            var sends = module.Names.Count();
            // The send count must stay the same during the wait, showing that the blocked job is
            // not retried.
            await Task.Delay(1500);
            Assert.Equal(sends, module.Names.Count());
        }

        /// <summary>
        /// Each row gives the DS status byte, how many replies carry validation errors, the serial
        /// offset in replies, the type code, whether XT goes unanswered, the expected error, and
        /// the count of SG sends. For example, two validation errors are absorbed by resends (3
        /// SGs, no error), six end in BadConnection after six sends, and a shifted serial or a
        /// silent XT fails after one.
        /// </summary>
        [Theory]
        [InlineData(0x00, 2, 0, 0x02, false, null, 3)]
        [InlineData(0x00, 6, 0, 0x02, false, "BadConnection", 6)]
        [InlineData(0x00, 0, 1, 0x02, false, "BadConnection", 1)]
        [InlineData(0x00, 0, 0, 0x02, true, "BadConnection", 1)]
        [InlineData(0x00, 0, 0, 0x07, false, "LanrotorException", 0)]
        [InlineData(0x20, 0, 0, 0x02, false, null, 1)]
        [InlineData(0x0A, 0, 0, 0x02, false, "PrintCanceled", 0)]
        [InlineData(0x02, 0, 0, 0x02, false, "LanrotorException", 0)]
        [InlineData(0x10, 0, 0, 0x02, false, "InvalidMaterial", 0)]
        [InlineData(0x04, 0, 0, 0x02, false, "NoMaterial", 0)]
        [InlineData(0x01, 0, 0, 0x02, false, "CutError", 0)]
        public async Task DieCutPrint_DsRepliesDriveResendsAndErrors(byte status, int validationErrors, byte serialShift,
            byte typeCode, bool xtUnanswered, string error, int sgSends)
        {
            var module = new SimModule { Status = status, ValidationErrors = validationErrors, SerialShift = serialShift, TypeCode = typeCode };
            if (xtUnanswered)
                module.Silent.Add("XT");
            var printer = new SimPrinter(module);

            Exception caught = await Record.ExceptionAsync(() => printer.Print(new AbstractBitmap[] { new SimBitmap(60, 64, Dark) },
                0, 0, 0f, SplitLineEnum.None, 1, SplitLineEnum.None, false, false, false, true, true, false));

            // No exception maps to null, a PrintException maps to its ErrorId, and any other
            // exception maps to its type name.
            Assert.Equal(error, caught == null ? null : caught is PrintException pe ? pe.ErrorId : caught.GetType().Name);
            Assert.Equal(sgSends, module.Names.Count(n => n == "SG"));
        }

        [Fact]
        public async Task CommandQueue_MergesSmallSgsAndNumbersSerialsWithWrapAndReset()
        {
            var module = new SimModule();
            var printer = new SimPrinter(module);
            var queue = new ConcurrentQueue<AbstractCommand>();
            foreach (var command in new AbstractCommand[] {
                Sg(64, 10), Sg(64, 1), Sg(64, 200), Sg(64, 100), new ParameterizedCommand("WO", new WOParameterData(0, 2)),
                Sg(64, 10), Sg(32, 1), new GeneralCommand("XT"), Sg(64, 5) })
                queue.Enqueue(command);

            // Serials continue from 97, so the first one sent is 98.
            await CommandSequenceClient.GetCommandSequenceClient(printer).AddCommandQueue(queue).ExecuteAsync(module, 97);

            var sent = module.Sent.Select(c => c.Name == "SG"
                ? System.Text.Encoding.ASCII.GetString(c.Data, 14, 9) + "#" + c.Data[^7] : c.Name);
            // The 10- and 1-column SGs of equal width merge into one SG of 11 columns, while the
            // 32-dot SG stays apart from the 64-dot one. Serials wrap from 99 to 1 and restart at
            // 1 after WO and after XT.
            Assert.Equal(new[] { "0064,0011#98", "0064,0200#99", "0064,0100#1", "WO", "0064,0010#1", "0032,0001#2", "XT", "0064,0005#1" }, sent);
            // The merged SG still decodes to 11 columns.
            Assert.Equal(11, DecodeColumns(module.Sent.Take(1)).Count);
        }

        [Theory]
        [InlineData(0, null)]
        [InlineData(1, "BadConnection")]
        public async Task CommandQueue_SgAcceptedOnRetryGivesTheNextSgItsColumnsLeft(byte retrySerialShift, string error)
        {
            var module = new SimModule();
            var printer = new SimPrinter(module);
            var sgReplies = 0;
            module.Reply = c =>
            {
                // sgReplies is read here before the next statement increments it. The first reply
                // carries status 0x40, the second echoes the serial plus retrySerialShift with
                // byte 13 set to 0x01, and later replies are plain.
                var reply = module.Ds((byte)(sgReplies == 0 ? 0x40 : 0), (byte)(c.Data[^7] + (sgReplies == 1 ? retrySerialShift : 0)));
                reply[13] = (byte)(++sgReplies == 2 ? 0x01 : 0);
                return reply;
            };
            var queue = new ConcurrentQueue<AbstractCommand>(new[] { Sg(64, 200), Sg(64, 100) });

            var caught = await Record.ExceptionAsync(() => CommandSequenceClient.GetCommandSequenceClient(printer).AddCommandQueue(queue).ExecuteAsync(module));

            Assert.Equal(error, (caught as PrintException)?.ErrorId);
            if (error == null)
                Assert.Equal(new[] { 0, 0, 256 }, module.Sent.Select(c => ((SGParameterData)((ParameterizedCommand)c).ParameterData).LeftColumnsLastSG));
        }

        [Fact]
        public async Task CommandQueue_ClientPrintsAgainAfterACancelledPrint()
        {
            var module = new SimModule();
            var printer = new SimPrinter(module);
            var client = CommandSequenceClient.GetCommandSequenceClient(printer);
            // Cancelling from inside the reply aborts the ExecuteAsync that is running.
            module.Reply = c => { printer.CancelPrinting(); return module.Ds(0, c.Data[^7]); };
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => client.AddCommand(Sg(64, 10)).ExecuteAsync(module));

            // Without a custom reply the module answers normally, and the same client must be able
            // to send again.
            module.Reply = null;
            await client.AddCommand(Sg(64, 10)).ExecuteAsync(module);
            Assert.Equal(2, module.Names.Count(n => n == "SG"));
        }

        /// <summary>
        /// w/8*h zero bytes form an all-light bitmap of h columns, with w a multiple of 8.
        /// </summary>
        private static AbstractCommand Sg(int w, int h) => ParameterizedCommandBuilder.SGCommandBuilder(0, 0, w, h, new byte[w / 8 * h]);

        [Theory]
        [InlineData("00000000000000000000000000000000000000000000000000", "AA557F49")]
        [InlineData("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFC000000000000", "AA55FF9732")]
        [InlineData("000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000", "AA557F7F7F03")]
        public void Rle_LongRunsTakeTwoBytes(string column, string expected)
        {
            // Width is four bits per hex digit. The first row's 200 light dots need the escape 7F
            // 49 (127 + 73), and in the third row 384 dots split into 254 (7F 7F) and 130 (7F 03).
            Assert.Equal(expected, Convert.ToHexString(new RLECompressor(column.Length * 4, 1, Convert.FromHexString(column)).Compress()));
        }
        [Theory]
        [InlineData(0xE6, 0xE6, 0xE6, false)]
        [InlineData(0xE5, 0xE5, 0xE5, true)]
        [InlineData(0xFF, 0xFF, 0x00, false)]
        [InlineData(0x00, 0xFF, 0xFF, true)]
        public void BitmapConverter_DarkPixelsByLuminanceThreshold(int r, int g, int b, bool dark)
        {
            // An opaque 1-by-8 bitmap of one colour, whose eight dots land in data byte 0.
            var bitmap = new PixelBitmap(unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b);

            SingleLabel label = new BitmapConverter(bitmap, 0, 0).ConvertToSingleLabel();

            // Gray 0xE6 stays light and gray 0xE5 turns dark. Yellow and cyan have the same
            // channel sum yet differ, so red and blue are weighted differently.
            Assert.Equal(dark ? 0xFF : 0x00, label.Data[0]);
        }

        [Fact]
        public void BitmapConverter_HeightNotMultipleOfEight_Throws()
        {
            // Height 12 is not a multiple of eight.
            Assert.Throws<LanrotorException>(() => new BitmapConverter(new SimBitmap(4, 12, (x, y) => true), 0, 0).ConvertToSingleLabel());
        }

        private class PixelBitmap : SimBitmap
        {
            private readonly int color;
            /// <summary>
            /// The base class only supplies the 1-by-8 size, since GetPixel is overridden to return
            /// the single colour.
            /// </summary>
            public PixelBitmap(int color) : base(1, 8, (x, y) => false) { this.color = color; }
            public override int GetPixel(int x, int y) => color;
        }
    }
}
