/*
 * Prints labels through the app's BLE printer object onto a simulated printer and checks the
 * frames it received. The checks cover frame order, serials, cut count, and the number of dark
 * dots, which must equal the black pixels of the input. Pages come either as decoded PNG bitmaps
 * passed to Print, or as pattern images queued through the print manager. A queued job counts as
 * finished when QueueStatusChanged shows it gone after new frames arrived. The last test makes the
 * SG answers go missing and expects Print to give up with a BadConnection error.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using LanroTor.Droid.Labels;
using LanroTorPrinterDevice;
using Valrenia.POVX.Printers.Data;
using Valrenia.POVX.Printers.Print;
using Xunit;

namespace LanroTor.Droid.Tests
{
    public class PrintTests
    {
        /// <summary>A label page as the app gets it: a PNG decoded into an Android bitmap, white with a black bar.</summary>
        private static LanrotorAndroidBitmap Label(int width, int height, int barFrom, int barTo)
        {
            // The bar spans barTo - barFrom columns and rows 8 to height - 9, which gives (barTo -
            // barFrom) * (height - 16) black pixels. For example, Label(200, 64, 20, 60) gives 40
            // * 48.
            var page = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            new Canvas(page).DrawColor(Color.White);
            for (int x = barFrom; x < barTo; x++)
                for (int y = 8; y < height - 8; y++)
                    page.SetPixel(x, y, new Color(unchecked((int)0xFF000000)));
            // The PNG round trip sends the page through BitmapFactory decoding, as the app's
            // labels go.
            using var png = new MemoryStream();
            page.Compress(Bitmap.CompressFormat.Png, 100, png);
            return new LanrotorAndroidBitmap(BitmapFactory.DecodeByteArray(png.ToArray(), 0, (int)png.Length));
        }

        /// <summary>Each SG the device took checks out and carries the serial following the last XT or WO.</summary>
        private static void AssertSerialsInOrder(ReceivedFrame[] frames)
        {
            // The counter restarts at each XT or WO. The first SG after either must carry serial
            // 1, and each later SG one more.
            byte expected = 0;
            foreach (var frame in frames)
            {
                if (frame.Name == "XT" || frame.Name == "WO") expected = 0;
                if (frame.Name != "SG") continue;
                Assert.True(frame.Valid, "checksum and data of SG " + frame.Serial);
                Assert.Equal(++expected, frame.Serial);
            }
        }

        [Fact]
        public async Task TwoLabelsWithCut_ReachThePrinterAsCheckedSgFrames_ThroughPrintAndThroughPrintManager()
        {
            var device = Host.Printer();
            var printer = Host.AppPrinter(device);
            await Host.Connect(printer, device);

            var labels = new[] { Label(200, 64, 20, 60), Label(160, 64, 100, 130) };
            await printer.Print(labels.Cast<AbstractBitmap>().ToArray(), 0, 0, 2f, SplitLineEnum.CutLine, 1,
                SplitLineEnum.CutLine, false, false, false, true, null, false);

            // Frames before DB come from the connection handshake, so the checks start at the
            // print job.
            var frames = device.Frames.SkipWhile(f => f.Name != "DB").ToArray();
            Assert.Equal(new[] { "DB", "WO", "DT", "DS", "DS", "SG" }, frames.Take(6).Select(f => f.Name));
            AssertSerialsInOrder(frames);
            Assert.Equal(2, device.Cuts);
            Assert.Equal("XT", frames.Last().Name);
            // Every black dot of both labels was printed, nothing else.
            Assert.Equal((40 + 30) * 48, frames.Sum(f => f.DarkDots));

            var manager = printer.GetPrintManager();
            // The frame count is taken first, so the checks for the queued job look only at the
            // frames it added.
            int before = device.Frames.Count;
            var id = PrintJobID.NewId();
            // RunContinuationsAsynchronously keeps the test's continuation off the thread that
            // raises QueueStatusChanged.
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            manager.QueueStatusChanged += (s, e) =>
            {
                // The job's status must be gone, but only after the device took new frames.
                // Otherwise a status event raised before the job starts would count as completion.
                if (device.Frames.Count > before && manager.GetJobStatus(id) == null) done.TrySetResult(true);
            };
            manager.InitPrintJob(id, PrintConfig.New().SetPagesCount(2, SplitLineEnum.Cut).Build());
            // Each 192 x 64 pattern page has its first 16 columns black (0xFF000000) and the rest
            // white (-1), which is 16 * 64 dark dots per page.
            manager.AddRasterPage(id, 0, new PatternImageSource(192, 64, (x, y) => x < 16 ? unchecked((int)0xFF000000) : -1));
            manager.AddRasterPage(id, 1, new PatternImageSource(192, 64, (x, y) => x < 16 ? unchecked((int)0xFF000000) : -1));
            // The 20-second delay bounds the wait. If the delay wins, the assertion fails instead
            // of the test hanging.
            Assert.Same(done.Task, await Task.WhenAny(done.Task, Task.Delay(20000)));

            frames = device.Frames.Skip(before).ToArray();
            AssertSerialsInOrder(frames);
            // The cut counter is cumulative: two cuts from the first job plus one from this one.
            Assert.Equal(3, device.Cuts);
            Assert.Equal(2 * 16 * 64, frames.Sum(f => f.DarkDots));
            printer.ConnectionManager.Disconnect(false);
            AndroidHost.Radio.SimulatedRadio.Unregister(device);
        }
        [Theory]
        [InlineData(null, 0)]
        [InlineData(SplitLineEnum.Solid, 192)]
        [InlineData(SplitLineEnum.Dashed, 48)]
        public async Task TwoPagesWithDefaultSolidOrDashedDivider_CompleteThroughPrintManager(SplitLineEnum? divider, int separatorDots)
        {
            var device = Host.Printer();
            var printer = Host.AppPrinter(device);
            await Host.Connect(printer, device);
            var manager = printer.GetPrintManager();
            int before = device.Frames.Count;
            var id = PrintJobID.NewId();
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            manager.QueueStatusChanged += (s, e) =>
            {
                if (device.Frames.Count > before && manager.GetJobStatus(id) == null) done.TrySetResult(true);
            };
            // The null case calls SetPagesCount without a divider and expects no separator dots.
            var config = divider == null ? PrintConfig.New().SetPagesCount(2) : PrintConfig.New().SetPagesCount(2, divider.Value);
            manager.InitPrintJob(id, config.Build());
            manager.AddRasterPage(id, 0, new PatternImageSource(192, 64, (x, y) => x < 16 ? unchecked((int)0xFF000000) : -1));
            manager.AddRasterPage(id, 1, new PatternImageSource(192, 64, (x, y) => x < 16 ? unchecked((int)0xFF000000) : -1));
            Assert.Same(done.Task, await Task.WhenAny(done.Task, Task.Delay(20000)));

            // Both pages, and the separator column between them: all 192 dots for Solid, every fourth for Dashed.
            Assert.Equal(2 * 16 * 64 + separatorDots, device.Frames.Skip(before).Sum(f => f.DarkDots));
            printer.ConnectionManager.Disconnect(false);
            AndroidHost.Radio.SimulatedRadio.Unregister(device);
        }

        [Fact]
        public async Task BitmapNinetyDotsHigh_PrintsWithMargin()
        {
            var device = Host.Printer();
            var printer = Host.AppPrinter(device);
            await Host.Connect(printer, device);

            await printer.Print(new AbstractBitmap[] { Label(200, 90, 20, 60) }, 0, 0, 2f, SplitLineEnum.CutLine, 1,
                SplitLineEnum.CutLine, false, false, false, true, null, false);

            // On the 90-high label the bar covers rows 8 to 81, which is 74 rows. All 40 * 74 dots
            // must print, and the margin rows stay white.
            Assert.Equal(40 * 74, device.Frames.Sum(f => f.DarkDots));
            printer.ConnectionManager.Disconnect(false);
            AndroidHost.Radio.SimulatedRadio.Unregister(device);
        }

        [Fact]
        public async Task SgAnswersLost_PrintGivesUpAfterFiveResends()
        {
            var device = Host.Printer();
            device.DieCut = true;
            var printer = Host.AppPrinter(device);
            await Host.Connect(printer, device);
            // From here on, the device's replies to SG frames are dropped, so the print never gets
            // an answer.
            device.LostReplies.Add("SG");

            var print = printer.Print(new AbstractBitmap[] { Label(60, 64, 10, 20) }, 0, 0, 0f, SplitLineEnum.None, 1,
                SplitLineEnum.None, false, false, false, false, null, false);
            // The print must end within 30 seconds instead of hanging. The expected error is
            // checked next.
            Assert.Same(print, await Task.WhenAny(print, Task.Delay(30000)));
            var error = await Assert.ThrowsAsync<Valrenia.POVX.Printers.Print.Errors.PrintException>(() => print);
            Assert.Equal("BadConnection", error.ErrorId);
            // The six SG frames, all with serial 1, are the first send plus five resends of the
            // same frame, which is why the serial never advances.
            Assert.Equal(new byte[] { 1, 1, 1, 1, 1, 1 }, device.Frames.Where(f => f.Name == "SG").Select(f => f.Serial));
            printer.ConnectionManager.Disconnect(false);
            AndroidHost.Radio.SimulatedRadio.Unregister(device);
        }
    }
}
