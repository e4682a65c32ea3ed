/*
 * Simulated printer whose connect, print, cut and feed operations only wait on timers, sleeps or
 * delays, while a shared task counter drives IsBusy and busy-change events. The constructor wires
 * a test connection manager, print manager, status object and remote config, and by default
 * creates a StatusUpdateHandler with a 1000 ms update delay and a 2000 ms notify interval that
 * reports through UpdateTaskCount. Print logs a PrintJob, validates the input, reports progress in
 * four chunks per copy, and polls a one-shot cancel flag between steps.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Logs.Models;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Commands;
using Valrenia.POVX.Printers.Config;
using Valrenia.POVX.Printers.Connection;
using Valrenia.POVX.Printers.Print;
using Valrenia.POVX.Printers.Status;
using Valrenia.POVX.Storage.Core;
using Valrenia.POVX.TestDriver.Core.Printers.Storage;
using Valrenia.POVX.TestDriver.Printers.Connection;
using Valrenia.POVX.TestDriver.Printers.Print;
using Valrenia.POVX.TestDriver.Printers.Status;
using PrintJob = Valrenia.POVX.Logs.Models.PrintJob;

namespace Valrenia.POVX.TestDriver.Printers
{
    public class TestPrinter : IPrinter, IPov2Print, IPov2Commands, IPov2Configuration, IDebugPrinter, IStorablePrinter
    {
        private readonly TestPov2Status status;
        private readonly SynchronizationContext syncContext;
        /// <summary>
        /// Recreated on each Print call and saved in its finally block.
        /// </summary>
        protected PrintJob logModel;
        private readonly IPrintManager printManager;


        /// <summary>
        /// Formatted as "address|name"; TestPrinterSerializer splits it back apart.
        /// </summary>
        public string PrinterId { get; }

        public IPrintManager GetPrintManager() => printManager;

        public event EventHandler<ConnectedEventArgs> ConnectionStatusChanged;
        public event EventHandler BusyStatusChanged;
        
        private bool isConnected;
        // IPrinter interface, do not apply this.TaskCount 
        public bool IsConnected
        {
            get => isConnected;
            private set
            {
                if (isConnected == value) return;
                isConnected = value;
                // Raised only on a real change, with null event args.
                ConnectionStatusChanged?.Invoke(this, null);
            }
        }

        private bool isConnecting;

        /// <summary>
        /// While true it counts as one busy task; each real toggle adds or removes exactly one.
        /// </summary>
        public bool IsConnectionStateChanging
        {
            get => isConnecting;
            private set
            {
                if (isConnecting == value) return;
                isConnecting = value;
                UpdateTaskCount(value ? 1 : -1);
            }
        }

        /// <summary>
        /// Sum of outstanding operations: connecting, print chunks, commands and status updates.
        /// </summary>
        private int taskCount;

        public bool IsBusy => taskCount > 0;

        public string Name { get; private set; }
        public string Address { get; private set; }
        public bool ManualCutter { get; private set; }

        PrinterConnectionTypeEnum IPrinter.ConnectionType => PrinterConnectionTypeEnum.LAZULI_CONNECTOR_BT;

        public IPrinterCallback PrinterCallback { get; set; }
        public IManualCutCallback ManualCutCallback { get; set; }

        public bool IsPrintCancelled { get; set; }


        public IConnectionManager ConnectionManager { get; protected set; }

        public object LocalConfig => null;

        public IPov2RemoteConfig RemoteConfig { get; }

        public IPrinterFamily PrinterFamily { get; } = new Pov2PrinterFamily();

        public IPrinterModel Model { get; } = new Pov2PrinterModel();

        public IPrinterSerializer PrinterSerializer { get; } = new TestPrinterSerializer();

        public TestPrinter(string name, string address, SynchronizationContext syncContext = null, IStatusUpdateHandler updateHandler = null)
        {
            Name = name;
            Address = address;
            PrinterId = address + "|" + name;

            ConnectionManager = new TestConnectionManager(this);
            printManager = new PrintManager(this, ConnectionManager, new PrintProcessorFactory(1000));
            
            this.syncContext = syncContext;
            status = new TestPov2Status(this, updateHandler ?? new StatusUpdateHandler(syncContext, UpdateTaskCount, 1000, 2000));

            RemoteConfig = new Pov2RemoteConfig(Address, ConnectionManager, new TestPov2AsyncConfigApi(500));
        }

        /// <summary>
        /// BusyStatusChanged fires only when the count reaches zero or leaves zero, since taskCount
        /// == mod means it was 0 before. Example: 0+1=1 fires, 1+1=2 does not, 2−1=1 does not,
        /// 1−1=0 fires. A zero delta while idle also fires. Only when busy is the connection
        /// manager notified too.
        /// </summary>
        private void UpdateTaskCount(int mod)
        {
            taskCount += mod;
            if (taskCount == 0 || taskCount == mod)
            {
                BusyStatusChanged?.Invoke(this, null);
                if (IsBusy)
                {
                   ( (ConnectionManager as TestConnectionManager)).InvokeBusyStatusChanged(this, null);
                }
            }
        }

        public IStatus GetStatus()
        {
            return status;
        }

        /// <summary>
        /// Marks connecting, which counts as busy, then after 1000 ms posts clearing that state and
        /// setting connected.
        /// </summary>
        public void StartConnect()
        {
            IsConnectionStateChanging = true;
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                syncContext?.Post(_2 =>
                {
                    IsConnectionStateChanging = false;
                    IsConnected = true;
                }, null);
            }, null, 1000, Timeout.Infinite);
        }

        public void Disconnect()
        {
            IsConnected = false;
            // Subtracting the current count zeroes it, so this always ends with a
            // BusyStatusChanged event.
            UpdateTaskCount(-taskCount);
        }

        public async Task Print(AbstractBitmap[] bitmaps, int XOffset, int YOffset, float margin, SplitLineEnum splitLineSub, int copy, SplitLineEnum splitLine, bool cutBefore, bool copyCut, bool middleCut, bool lastCut, bool? forceDieCut, bool ignoreLength, string materialIdFromJson)
        {
            // The log is created before validation, so invalid input is still recorded by the
            // catch and finally blocks.
            logModel = new PrintJob(this);

            try
            {
                var FWVersion = "latest";
                logModel.SetFirmwareVersion(FWVersion);
                logModel.SetPrintParameters(XOffset, YOffset, margin, splitLineSub, copy, splitLine, cutBefore, copyCut, middleCut, lastCut, forceDieCut, true);
                logModel.SetMaterialIdfromJson(materialIdFromJson);
                await logModel.SetBitmap(bitmaps);

                foreach (var bitmap in bitmaps)
                {
                    // Heights must be positive multiples of 8; the first bad bitmap aborts the
                    // call.
                    if (bitmap.Width <= 0 || bitmap.Height <= 0 || bitmap.Height % 8 != 0)
                    {
                        throw new ArgumentException($"Wrong bitmap size: {bitmap.Width}x{bitmap.Height}", nameof(bitmaps));
                    }
                }
                if (copy <= 0)
                {
                    throw new ArgumentException("Number of copies should be >0", nameof(copy));
                }

                // Clears any cancel request made before printing starts; its result is not used.
                CheckCancelPrint();
                PrinterCallback?.PrintStart();
                Thread.Sleep(2000);
                for (var i = 0; i < copy; i++)
                {
                    // Each chunk is one busy task of 1000 ms, with cancellation checked before and
                    // after it.
                    for (var chunk = 1; chunk <= 4; chunk++)
                    {
                        if (CheckCancelPrint()) return;
                        UpdateTaskCount(1);
                        Thread.Sleep(1000);
                        UpdateTaskCount(-1);
                        if (CheckCancelPrint()) return;
                        // Integer progress across all copies: with copy = 2, copy 0 chunk 1 gives
                        // 25/2 = 12 and copy 1 chunk 4 gives (8·25)/2 = 100.
                        PrinterCallback?.PrintProgressUpdate(((chunk + i * 4) * 25) / copy);
                    }
                    // Cuts after every copy but the last, and after the last only when lastCut is
                    // set.
                    if (ManualCutter && ManualCutCallback != null && (i + 1 < copy|| lastCut))
                    {
                        ManualCutCallback?.CutStart();
                        if (CheckCancelPrint()) return;
                        Thread.Sleep(2000);
                        ManualCutCallback?.CutOK();
                    }
                }
                // A cancel here skips PrintOver, yet the finally block still saves the log.
                if (CheckCancelPrint()) return;

                PrinterCallback?.PrintOver(true);
            }
            catch (Exception ex)
            {
                // The exception is recorded on the log before being rethrown.
                logModel.SetException(ex);
                throw ex;
            }
            finally
            {
                AppLogsManager.SaveLogModelToLog(logModel);
            }
        }

        public async Task Print(AbstractBitmap[] bitmaps, int XOffset, int YOffset, float margin, SplitLineEnum splitLineSub, int copy, SplitLineEnum splitLine, bool cutBefore, bool copyCut, bool middleCut, bool lastCut, bool? forceDieCut, bool ignoreMaterialLeft)
        {
            // ignoreMaterialLeft is passed as ignoreLength, with an empty material id.
            await Print(bitmaps, XOffset, YOffset, margin, splitLineSub, copy, splitLine, cutBefore, copyCut, middleCut, lastCut, forceDieCut, ignoreMaterialLeft, string.Empty);
        }


        void IPov2Print.CancelPrinting()
        {
            IsPrintCancelled = true;
        }

        /// <summary>
        /// Reads and resets the flag, so one cancel request stops at most one check.
        /// </summary>
        private bool CheckCancelPrint()
        {
            var r = IsPrintCancelled;
            IsPrintCancelled = false;
            return r;
        }

        private void PrintDieCuttingBitmap(IBitmap bitmap, int XOffset, int YOffset, int copy, bool middleCut, bool lastCut)
        {
            // Holds one busy task for 5000 ms.
            UpdateTaskCount(1);
            Thread.Sleep(5000);
            UpdateTaskCount(-1);
        }

        /// <summary>
        /// Each command counts as one busy task for 1000 ms and always reports success.
        /// </summary>
        async Task<bool> IPov2Commands.CutPaperAsync()
        {
            UpdateTaskCount(1);
            await Task.Delay(1000);
            UpdateTaskCount(-1);
            return true;
        }

        async Task<bool> IPov2Commands.FeedFixedPaperAsync()
        {
            UpdateTaskCount(1);
            await Task.Delay(1000);
            UpdateTaskCount(-1);
            return true;
        }

        async Task<bool> IPov2Commands.FeedPaperAsync(int length)
        {
            UpdateTaskCount(1);
            await Task.Delay(1000);
            UpdateTaskCount(-1);
            return true;
        }

        public IDebugStatus GetDebugStatus()
        {
            return status;
        }

        public void SetManualCutter(bool manualCutter)
        {
            // Enables the manual-cut callbacks in Print.
            ManualCutter = manualCutter;
        }
    }
}
