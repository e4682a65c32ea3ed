/*
 * Runs the older Thermomark driver on the Android host, with printers on a simulated Bluetooth
 * radio. Printers are built as the driver's discovery handler builds them from a bonded device.
 * Pages arrive as PNG data URLs through the print queue manager, which writes bitmap, raster and
 * print files into the job folder and sends the print file to the simulated device; Received polls
 * the device for those files. The tests cover discovery filtering, single and merged multi-page
 * jobs, repeat and clear, an unreachable device, failed preparation, model choice by name and
 * rewriting a page bitmap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Graphics;
using AndroidHost.Radio;
using ThermomarkDevice;
using ThermomarkOld.Core.Driver;
using ThermomarkOld.Core.Printers;
using ThermomarkOld.Core.PrintParams;
using ThermomarkOld.Droid.Discovery.BluetoothClassic;
using ThermomarkOld.Droid.Driver;
using Valrenia.POVX.Discovery;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Print;
using Xunit;
using Path = System.IO.Path;

// The simulated radio and the printer storage are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ThermomarkOld.Tests
{
    public class ThermomarkTests
    {
        /// <summary>
        /// Upper bound for every wait on discovery or on files arriving.
        /// </summary>
        private static readonly TimeSpan Limit = TimeSpan.FromSeconds(20);

        /// <summary>The printer storage (documents folder) and the app's folders go to a fresh temporary home.</summary>
        [ModuleInitializer]
        internal static void UseTemporaryHome()
        {
            // A fresh folder for each run keeps files from earlier runs out of the job folders.
            var home = Path.Combine(Path.GetTempPath(), "thermomark-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            // The module initializer sets both variables before any code of this assembly runs.
            Environment.SetEnvironmentVariable("ANDROID_HOST_DATA", Path.Combine(home, "data"));
        }

        private sealed class Manager : DiscoveryManager { }

        /// <summary>
        /// Takes the place of a discovery manager so the driver's handler can be captured.
        /// AddHandler keeps the last handler, cast to the Bluetooth classic result type, and
        /// OnDiscovered does nothing.
        /// </summary>
        private sealed class HandlerCapture : IDiscoveryManagerCallback
        {
            public IDiscoveryHandler<BtResult> Handler;
            /// <summary>
            /// The cast throws if the driver registers a handler for another result type.
            /// </summary>
            public void AddHandler<TDR>(IDiscoveryHandler<TDR> handler) where TDR : IDiscoveryResult => Handler = (IDiscoveryHandler<BtResult>)handler;
            public void OnDiscovered<TDR>(TDR result, IEnumerable<IDiscoveryHandler<TDR>> handlers) where TDR : IDiscoveryResult { }
        }

        private static ThermomarkPrinterDevice Register(string address, string name, int deviceClass = ThermomarkPrinterDevice.PrinterDeviceClass)
        {
            // The default class marks the device as a printer; with another class a printer-like
            // name is not enough, as the headset in the discovery test shows.
            var device = new ThermomarkPrinterDevice(address, name, deviceClass);
            SimulatedRadio.Register(device);
            return device;
        }

        /// <summary>The printer as the driver's handler builds it from a bonded device.</summary>
        private static ThermomarkPrinterDroid Printer(string address, string name)
        {
            var capture = new HandlerCapture();
            new ThermomarkDriverDroid(Application.Context).InitHandlers(capture);
            // Printer is null when the handler does not take the device, so the method returns
            // null, as in the LABEL PRINTER row.
            return (ThermomarkPrinterDroid)capture.Handler.Handle(new BtResult(BluetoothAdapter.DefaultAdapter, address, name)).Printer;
        }

        /// <summary>A page as the web page sends it: a PNG data URL, white with a black block.</summary>
        private static string Page(int width, int height)
        {
            var pixels = new int[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                // The top-left quarter is opaque black and the rest is -1, opaque white.
                pixels[i] = (i % width < width / 2 && i / width < height / 2) ? unchecked((int)0xFF000000) : -1;
            }
            using var png = new MemoryStream();
            // Encoded as PNG at full quality, then base64-encoded inside a data URL.
            Bitmap.CreateBitmap(pixels, width, height, Bitmap.Config.Argb8888).Compress(Bitmap.CompressFormat.Png, 100, png);
            return "data:image/png;base64," + Convert.ToBase64String(png.ToArray());
        }

        private static readonly MaterialParams Roll = new MaterialParams(new MaterialParamsRoll("Roll 25", 50, 60, false, 3.2m));
        private static readonly UserParams User = new UserParams(0.5, -1.2, 0, 0, false);

        /// <summary>
        /// Polls until the device holds count files and returns the count-th one, counting from 1;
        /// throws after Limit.
        /// </summary>
        private static async Task<byte[]> Received(ThermomarkPrinterDevice device, int count)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (device.ReceivedFiles.Count < count)
            {
                if (watch.Elapsed > Limit) throw new TimeoutException("print file not received");
                await Task.Delay(20);
            }
            return device.ReceivedFiles[count - 1];
        }

        [Fact]
        public async Task BondedThermomarkPrinterReachesPrinterManagerThroughDriverHandler()
        {
            var office = Register("00:80:25:00:00:01", "OFFICE PRINTER");
            // Carries a Thermomark name but device class 0x404, so it must not become a printer.
            var headset = Register("00:80:25:00:00:02", "THERMOMARK ROLL 0002", 0x404);
            var roll = Register("00:80:25:00:00:03", "THERMOMARK ROLL 0003");

            var discovery = new Manager();
            var bluetoothManager = (BluetoothManager)Application.Context.GetSystemService(Context.BluetoothService);
            discovery.AddDiscoveryMethod(new BtClassicPassiveDiscovery(discovery, bluetoothManager));
            new ThermomarkDriverDroid(Application.Context).InitHandlers(discovery);
            var printers = new PrinterManager();
            // Discovered printers go to the PrinterManager, and the task completes once the roll's
            // address is added.
            discovery.DiscoveryPrinter += (s, e) => printers.OnPrinterDiscovered(e.Printer);
            var added = new TaskCompletionSource<IPrinter>();
            printers.PrinterListChanged += (s, e) =>
            {
                if (e.PrintersAdded.FirstOrDefault(p => p.Address == roll.Address) is { } p) added.TrySetResult(p);
            };

            discovery.StartDiscovery();
            var printer = await added.Task.WaitAsync(Limit);

            Assert.IsType<ThermomarkPrinterDroid>(printer);
            // The printer id is the address and the name joined by a bar.
            Assert.Equal("00:80:25:00:00:03|THERMOMARK ROLL 0003", printer.PrinterId);
            Assert.IsType<ThermomarkRollPrinterModel>(printer.Model);
            Assert.True(((IThermomarkPrinter)printer).IsBonded());
            // Devices are listed in order, so the two before it were judged already.
            Assert.Null(printers.FindPrinterByAddress(office.Address));
            Assert.Null(printers.FindPrinterByAddress(headset.Address));
            discovery.StopDiscovery();
            // The radio is shared by all tests, so the registered devices are removed.
            new[] { office, headset, roll }.ToList().ForEach(SimulatedRadio.Unregister);
        }

        [Fact]
        public async Task RollJobsAreConvertedMergedAndDeliveredThenRepeatedAndCleared()
        {
            var device = Register("00:80:25:00:01:01", "THERMOMARK ROLL 0101");
            var printer = Printer(device.Address, device.Name);
            var queue = printer.GetPrintQueueManager();
            var states = new List<PrintJobState>();
            // Records the state of the last job, or of the first queued one when there is none;
            // Idle when both are missing.
            queue.QueueStateChanged += (s, e) =>
                states.Add((e.QueueStatus.LastPrintJob ?? e.QueueStatus.Queue.FirstOrDefault())?.State ?? PrintJobState.Idle);

            // One page: bitmap, raster and print file in the job folder; the print file is sent.
            var one = PrintJobID.NewId();
            queue.AddBitmapPage(one, 0, 1, 2, Page(40, 24), 50, 30, Roll, User);
            var dir = printer.Driver.GetPrintJobDir(one);
            // Files are named by the job guid and the page number counted from 1.
            var name = one.Guid + "-1";
            Assert.True(File.Exists(Path.Combine(dir, name + ".bmp")));
            Assert.True(File.Exists(Path.Combine(dir, name + ".ras")));
            var printed = await Received(device, 1);
            Assert.Equal(File.ReadAllBytes(Path.Combine(dir, name + ".prn")), printed);
            // The page's dark top half is printed in the first rows (5 bytes a row).
            var file = Encoding.ASCII.GetString(printed);
            // The bit rows start after the line that holds IMAGE 1.
            var bits = file.IndexOf('\n', file.IndexOf("IMAGE 1")) + 1;
            Assert.Equal(0xFF, printed[bits]);
            // A 40-dot row is 5 bytes. Row 0 starts in the black block, while row 23 lies in the
            // white lower half (rows 12 onwards).
            Assert.Equal(0x00, printed[bits + 23 * 5]);
            Assert.Equal(new[] { PrintJobState.Started, PrintJobState.Completed }, states);
            Assert.Empty(queue.GetQueueStatus().Queue);
            Assert.Equal(one, queue.GetQueueStatus().LastPrintJob.Id);

            // Two pages: nothing is sent until the last page; then one merged print file.
            states.Clear();
            var two = PrintJobID.NewId();
            queue.AddBitmapPage(two, 0, 2, 1, Page(40, 24), 50, 30, Roll, User);
            // After the first of two pages the job waits in Ready and no new file has been sent.
            Assert.Equal(PrintJobState.Ready, queue.GetQueueStatus().Queue.Single().State);
            Assert.Single(device.ReceivedFiles);
            queue.AddBitmapPage(two, 1, 2, 1, Page(40, 24), 50, 30, Roll, User);
            var merged = await Received(device, 2);
            // Both pages are merged into one guid-merge.prn file that is sent once.
            Assert.Equal(File.ReadAllBytes(Path.Combine(printer.Driver.GetPrintJobDir(two), two.Guid + "-merge.prn")), merged);
            var text = Encoding.ASCII.GetString(merged);
            Assert.Contains("IMAGE 1 40 24", text);
            Assert.Contains("IMAGE 2 40 24", text);
            Assert.Contains("LabelSensor='LSD'", text);
            Assert.Equal(new[] { PrintJobState.Ready, PrintJobState.Started, PrintJobState.Completed }, states);

            // Repeat sends the same file again; clear leaves an empty queue.
            queue.RepeatLastPrintJob();
            // Repeat sends the identical merged file again as the third file.
            Assert.Equal(merged, await Received(device, 3));
            queue.ClearLastPrintJob();
            Assert.Empty(queue.GetQueueStatus().Queue);
            Assert.Null(queue.GetQueueStatus().LastPrintJob);
            // Clearing reports Idle as the last state.
            Assert.Equal(PrintJobState.Idle, states.Last());
            SimulatedRadio.Unregister(device);
        }

        [Fact]
        public async Task UnreachablePrinterFailsTheJobAndRepeatSendsItOnceBack()
        {
            var device = Register("00:80:25:00:02:01", "THERMOMARK CARD 0201");
            // Out of range, so the send fails.
            device.InRange = false;
            var printer = Printer(device.Address, device.Name);
            var queue = printer.GetPrintQueueManager();
            var job = PrintJobID.NewId();

            queue.AddBitmapPage(job, 0, 1, 1, Page(16, 8), 54, 86, new MaterialParams(new MaterialParamsCard("Card", 50, 60)), User);
            var failed = queue.GetQueueStatus().Queue.Single();
            // The job has already failed by the time AddBitmapPage returns.
            Assert.Equal(PrintJobState.Failed, failed.State);
            Assert.Equal("BadConnection", failed.ErrorState.ErrorId);

            device.InRange = true;
            // Repeating after the device is back in range delivers the file and completes the job.
            queue.RepeatLastPrintJob();
            await Received(device, 1);
            Assert.Equal(PrintJobState.Completed, queue.GetQueueStatus().LastPrintJob.State);
            SimulatedRadio.Unregister(device);
        }

        [Fact]
        public void FailedPreparationDropsLaterPagesUntilCleared()
        {
            var device = Register("00:80:25:00:03:01", "THERMOMARK ROLL 0301");
            var printer = Printer(device.Address, device.Name);
            var queue = printer.GetPrintQueueManager();
            var job = PrintJobID.NewId();
            // Card material on a roll printer makes page preparation fail.
            var cardOnly = new MaterialParams(new MaterialParamsCard("Card"));

            queue.AddBitmapPage(job, 0, 2, 1, Page(16, 8), 50, 30, cardOnly, User);
            Assert.Equal(PrintJobState.Error, queue.GetQueueStatus().Queue.Single().State);
            queue.AddBitmapPage(job, 1, 2, 1, Page(16, 8), 50, 30, Roll, User);
            // Later pages of an errored job are dropped, so no bitmap is written for page 2.
            Assert.False(File.Exists(Path.Combine(printer.Driver.GetPrintJobDir(job), job.Guid + "-2.bmp")));

            queue.ClearLastPrintJob();
            // After clearing, the same job id is accepted again as a new single-page job.
            queue.AddBitmapPage(job, 0, 1, 1, Page(16, 8), 50, 30, Roll, User);
            Assert.Equal(PrintJobState.Completed, queue.GetQueueStatus().LastPrintJob.State);

            // A page's raster gone from the cache when the last page comes: the merge fails the job.
            var lost = PrintJobID.NewId();
            queue.AddBitmapPage(lost, 0, 2, 1, Page(16, 8), 50, 30, Roll, User);
            // Removing page 1's raster before the last page arrives makes the merge, and with it
            // the job, fail.
            File.Delete(Path.Combine(printer.Driver.GetPrintJobDir(lost), lost.Guid + "-1.ras"));
            queue.AddBitmapPage(lost, 1, 2, 1, Page(16, 8), 50, 30, Roll, User);
            Assert.Equal(PrintJobState.Error, queue.GetQueueStatus().Queue.Single().State);
            SimulatedRadio.Unregister(device);
        }

        [Theory]
        [InlineData("THERMOMARK PRIME 7", typeof(ThermomarkCardPrinterModel))]
        [InlineData("THERMOMARK CARD PLUS 7", typeof(ThermomarkCardPrinterModel))]
        [InlineData("THERMOMARK ROLL X1 7", typeof(ThermomarkRollPrinterModel))]
        [InlineData("LABEL PRINTER 7", null)]
        public void HandlerGivesEveryFamilyModelItsPrinterModel(string name, Type model)
        {
            var printer = Printer("00:80:25:00:04:01", name);
            // A null model is expected where the handler gives no printer.
            Assert.Equal(model, printer?.Model.GetType());
        }

        [Fact]
        public void RewrittenPageBitmapKeepsNoTailOfTheEarlierOne()
        {
            var printer = Printer("00:80:25:00:05:01", "THERMOMARK ROLL 0501");
            var manager = printer.GetThermomarkPrintManager();
            var job = PrintJobID.NewId();

            manager.WriteBase64BitmapToFile(job, 0, 1, Page(64, 64));
            // Rewrites the same page with a smaller image. A 1-bit row of 8 dots is padded to 4
            // bytes, giving 94 bytes in all, and any tail left from the 64-row file would make it
            // longer.
            var path = manager.WriteBase64BitmapToFile(job, 0, 1, Page(8, 8));
            // 62 header and palette bytes, then 8 rows of 4 bytes.
            Assert.Equal(62 + 8 * 4, new FileInfo(path).Length);
        }
    }
}
