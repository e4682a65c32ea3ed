/*
 * Sends a queued list of printer commands one at a time over a connection module on a background
 * task. It reports start, progress, manual-cut, error and finish events through the printer's
 * callbacks. AddCommand and AddCommandQueue count each command into the total. ExecuteAsync takes
 * a snapshot of the queue and may merge two adjacent SG commands. It stamps each SG with a rolling
 * serial and the columns left from the previous reply, then checks that every reply matches its
 * request. DS and SG replies are parsed, resent on validation errors and passed to the printer's
 * status check. Cancellation uses one CancellationTokenSource shared with the connection module,
 * and a pause blocks the worker on an AutoResetEvent until ContinueEvent fires.
 */
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Print.Errors;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LanroTor.Core.Printers;
using LanroTor.Core.Printers.Responses;
using LanroTor.Core.Utils;

namespace LanroTor.Core.Commands
{
    /// <summary>
    /// Each instance owns its own queue, counters and cancellation source, so separate clients do
    /// not share progress or cancellation.
    /// </summary>
    public class CommandSequenceClient
    {
        /// <summary>
        /// Supplies the callbacks, the Cancel and Continue events, the Suspended flag and
        /// CheckStatus used during a run, and is the lock object for Clear and progress updates;
        /// the parameterless constructor leaves it null.
        /// </summary>
        private LanrotorAbstractPrinter lanrotorAbstractPrinter;
        /// <summary>
        /// Cancelled by CancelPrinting when the printer raises CancelEvent; ExecuteAsync replaces
        /// it when it is already cancelled, so one cancelled print does not block later runs.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Set to index + 1 after each sent step, so an SG merged with the next one at index 2
        /// moves index to 3 and the count to 4.
        /// </summary>
        private int _commandOKCount { get; set; }
        /// <summary>
        /// Incremented once per AddCommand and reset only by Clear.
        /// </summary>
        private int _commandTotalCount { get; set; }
        private ConcurrentQueue<AbstractCommand> _commandQueue = new ConcurrentQueue<AbstractCommand>();
        /// <summary>
        /// Starts unsignalled; each Set releases one WaitOne and then resets by itself, so every
        /// suspension needs its own ContinueEvent.
        /// </summary>
        private EventWaitHandle _suspendWait = new AutoResetEvent(false);
        /// <summary>
        /// The token from _cts, passed to Task.Run and the connection module; it must be refreshed
        /// together with _cts.
        /// </summary>
        private CancellationToken _token = CancellationToken.None;
        /// <summary>
        /// Shared client built by the parameterless constructor, so it has no printer attached.
        /// </summary>
        private static CommandSequenceClient _instance = new CommandSequenceClient();

        public CommandSequenceClient()
        {
            _cts = new CancellationTokenSource();
            _token = _cts.Token;
        }

        /// <summary>
        /// Builds a client bound to one printer, with a fresh cancellation source.
        /// </summary>
        public CommandSequenceClient(LanrotorAbstractPrinter lanrotorAbstractPrinter)
        {
            this.lanrotorAbstractPrinter = lanrotorAbstractPrinter;
            _cts = new CancellationTokenSource();
            _token = _cts.Token;
        }

        /// <summary>
        /// Returns the same shared instance on every call.
        /// </summary>
        public static CommandSequenceClient GetGlobalCommandSequenceClient()
        {
            return _instance;
        }

        /// <summary>
        /// Returns a new client on every call, so queues and counters are never shared between
        /// callers.
        /// </summary>
        public static CommandSequenceClient GetCommandSequenceClient(LanrotorAbstractPrinter lanrotorAbstractPrinter)
        {
            return new CommandSequenceClient(lanrotorAbstractPrinter);
        }

        /// <summary>
        /// Enumerating a ConcurrentQueue reads a snapshot and does not remove items. Monitor locks
        /// are reentrant, so holding lock(this) across the nested AddCommand calls adds the whole
        /// batch without interleaving with other adders.
        /// </summary>
        public CommandSequenceClient AddCommandQueue(ConcurrentQueue<AbstractCommand> commands)
        {
            lock (this)
            {
                foreach (AbstractCommand command in commands)
                {
                    AddCommand(command);
                }
            }
            return this;
        }

        /// <summary>
        /// Uses the same printer lock as the progress update, so the counters are not reset halfway
        /// through a progress report. Draining the queue with TryDequeue empties it even while
        /// other threads enqueue.
        /// </summary>
        public void Clear()
        {
            lock (lanrotorAbstractPrinter)
            {
                _commandTotalCount = 0;
                _commandOKCount = 0;
                AbstractCommand ac = null;
                while (_commandQueue.TryDequeue(out ac))
                {
                }
            }
        }

        /// <summary>
        /// Enqueue and count happen under one lock, so the queue length and the total stay in step
        /// when several threads add commands.
        /// </summary>
        public CommandSequenceClient AddCommand(AbstractCommand abstractCommand)
        {
            lock (this)
            {
                _commandQueue.Enqueue(abstractCommand);
                _commandTotalCount = _commandTotalCount + 1;
            }
            return this;
        }

        /// <summary>
        /// Multiplying by 1.0 forces floating-point division. For example, 3 done of 8 gives 0.375
        /// × 100 = 37.5, which the int cast truncates to 37.
        /// </summary>
        public int GetPrintingProgress()
        {
             return (int)((_commandOKCount * 1.0 / _commandTotalCount) * 100);
        }

        /// <summary>
        /// lastSerial seeds the SG serial counter. The awaited task rethrows any failure from the
        /// send loop, and cancellation also raises PrintCanceled here.
        /// </summary>
        public async Task ExecuteAsync(LanrotorAbstractConnectionModule lanrotorAbstractConnectionModule, byte lastSerial = 0x00)
        {
            // A print cancelled earlier on this client leaves its token cancelled; this run takes a new one.
            if (_cts.IsCancellationRequested)
            {
                _cts = new CancellationTokenSource();
                _token = _cts.Token;
            }
            // PrintStart is raised before the worker task starts, even if the run is cancelled at
            // once.
            lanrotorAbstractPrinter.PrinterCallback?.PrintStart();
            // The connection module gets the same source and token, so its own waits see the same
            // cancellation as this loop.
            lanrotorAbstractConnectionModule.Cts = _cts;
            lanrotorAbstractConnectionModule.Token = _token;
            // A token that is already cancelled when Task.Run is called makes the task cancelled
            // without running the body.
            Task printTask = Task.Run(async () =>
            {
                // Copied from lastSerial. It is incremented once per SG, reset by XT or WO, and
                // wraps after 99.
                byte sendingSerial = lastSerial;
                try
                {
                    {
                        // Listen to cancel event of LanrotorAbstractPrinter
                        CheckAndCancelPrint();
                        // Subscribed inside the try, so the finally block always removes it.
                        lanrotorAbstractPrinter.CancelEvent += CancelPrinting;

                        // Starts at 0 for each run, then takes the ColumnLeft of each accepted SG
                        // reply, so the next SG carries the value from the one before it.
                        int leftColumnsLastSG = 0;

                        // Works on a snapshot list so that the loop can look ahead to the next
                        // command and skip it after a merge.
                        List<AbstractCommand> originalCommands = new List<AbstractCommand>();
                        foreach (AbstractCommand command in _commandQueue)
                        {
                            originalCommands.Add(command);
                        }
                        int total = originalCommands.Count;
                        PLog.VT("Command Total Count:"+ total);
                        for(int index = 0; index < total; index++)
                        {
                            PLog.VT(string.Format("Start to send {0} th request to printer", index + 1));
                            AbstractCommand command = originalCommands[index];
                            // A merge is only considered when both this command and the next are
                            // SG parameterized commands with SGParameterData.
                            if (command.Name == "SG" && index != total - 1)
                            {
                                AbstractCommand nextCommand = null;
                                nextCommand = originalCommands[index + 1];
                                ParameterizedCommand nextParameterizedCommand = nextCommand as ParameterizedCommand;
                                ParameterizedCommand parameterizedCommand = command as ParameterizedCommand;
                                if (nextParameterizedCommand != null && parameterizedCommand != null
                                    && nextParameterizedCommand.Name == "SG"
                                    && nextParameterizedCommand.ParameterData != null
                                    && parameterizedCommand.ParameterData != null)
                                {
                                    SGParameterData next = nextParameterizedCommand.ParameterData as SGParameterData;
                                    SGParameterData param = parameterizedCommand.ParameterData as SGParameterData;
                                    if (next != null && param != null)
                                    {
                                        // Worked example: a W of 384 gives 384 / 8 = 48, and 1920
                                        // / 48 = 40 minimum rows.
                                        int minRows = 1920 / (DataTransferHelper.ConvertFourASCIIBytesToDecimal(param.W) / 8);
                                        int totalSumRows = DataTransferHelper.ConvertFourASCIIBytesToDecimal(param.H) + DataTransferHelper.ConvertFourASCIIBytesToDecimal(next.H);
                                        if (totalSumRows < minRows)
                                        {
                                            PLog.VT("The two SG colums sum less than " + minRows);
                                        }
                                        // A merge happens when the next height is 1, or when both
                                        // heights together fall below minRows, and only if both
                                        // widths are equal. For example, W 384 with heights 10 and
                                        // 20 gives 30 < 40, so the two are merged.
                                        if (DataTransferHelper.ConvertFourASCIIBytesToDecimal(next.H) == 1 ||
                                            totalSumRows < minRows)
                                        {
                                            // 宽度必须相同
                                            if (DataTransferHelper.ConvertFourASCIIBytesToDecimal(param.W) ==
                                                DataTransferHelper.ConvertFourASCIIBytesToDecimal(next.W))
                                            {
                                                // index++ skips the next command, because its data
                                                // is now inside the merged command.
                                                command = MergeCommands(param, next);
                                                PLog.VT("The next label command has been merged");
                                                index++;
                                            }
                                        }
                                    }
                                    next = null;
                                    param = null;
                                }
                                nextCommand = null;
                                nextParameterizedCommand = null;
                                parameterizedCommand = null;
                            }

                            // Checked before every command, so a cancel takes effect between
                            // sends.
                            CheckAndCancelPrint();

                            // Resetting at 99 before the next increment makes SG serials run from
                            // 1 to 99 and then start again at 1.
                            if (sendingSerial == 99)
                            {
                                sendingSerial = 0x00;
                            }
                            // With Suspend Wait Logic
                            if (lanrotorAbstractPrinter.Suspended)
                            {
                                PLog.VT("Suspend the printing.");
                                // The handler is added each time a suspension happens. WaitOne
                                // blocks this worker thread until ContinuePrint calls Set.
                                lanrotorAbstractPrinter.ContinueEvent += ContinuePrint;
                                _suspendWait.WaitOne();
                            }
                            AbstractCommand realRequestCommand = command;
                            if (realRequestCommand != null)
                            {
                                if (realRequestCommand.Name == "XT" || realRequestCommand.Name == "WO")
                                {
                                    // Reset the Sending Serial through the XT or WO command
                                    sendingSerial = 0x00;
                                }
                                // Manual XT Command Send
                                if (realRequestCommand.Name == "XT")
                                {
                                    // ManualXTCommand is built from "XT", so its Name and bytes
                                    // are the same; only its type marks it for the manual-cut
                                    // callbacks below.
                                    bool isCutByManual = lanrotorAbstractPrinter.IsCutByManual();
                                    if (isCutByManual)
                                    {
                                        realRequestCommand = new ManualXTCommand("XT");
                                        PLog.VT("Cut by Manual Start");
                                        lanrotorAbstractPrinter.ManualCutCallback?.CutStart();
                                    }
                                }
                                if (realRequestCommand.Name == "SG")
                                {
                                    // Inject the last printed sg column value
                                    ParameterizedCommand sgCommand = (ParameterizedCommand)realRequestCommand;
                                    SGParameterData data = (SGParameterData)sgCommand.ParameterData;
                                    // 不同Printer实例发送的SG不能影响左边已经走纸的切刀位置。
                                    data.LeftColumnsLastSG = leftColumnsLastSG;
                                    // SERIAL must be set before CompressData, because the checksum
                                    // built there adds SERIAL to the data sum.
                                    ++sendingSerial;
                                    data.SERIAL = sendingSerial;
                                    data.CompressData(true);
                                    // A new command wraps the updated data, so the bytes sent
                                    // carry the new serial, column value and compressed image.
                                    realRequestCommand = new ParameterizedCommand("SG", data, false);
                                    sgCommand = null;
                                    data = null;
                                }
                                // Checked again around the await, so a cancel raised while waiting
                                // for a reply stops the loop before the reply is used.
                                CheckAndCancelPrint();
                                LanroTorResponse lanrotorResponse = await realRequestCommand.ExecuteAsync(lanrotorAbstractConnectionModule);
                                {
                                    CheckAndCancelPrint();
                                    // The type check tells a manual cut apart from a plain XT,
                                    // since both have the Name "XT".
                                    if (lanrotorResponse == null && realRequestCommand.GetType().Name.Equals(typeof(ManualXTCommand).Name))
                                    {
                                        PLog.VT("Manual Cut Timeout");
                                        lanrotorAbstractPrinter.ManualCutCallback?.CutTimeout();
                                    }
                                    if (lanrotorResponse != null && realRequestCommand.GetType().Name.Equals(typeof(ManualXTCommand).Name))
                                    {
                                        PLog.VT("Manual Cut OK");
                                        lanrotorAbstractPrinter.ManualCutCallback?.CutOK();
                                    }
                                    // A missing reply always raises the timeout callback. Only
                                    // commands other than DS and SG abort here; for DS and SG the
                                    // null reply goes on to the resend loop below.
                                    if (lanrotorResponse == null)
                                    {
                                        lanrotorAbstractPrinter.ExceptionCallback?.OnCommandTimeoutError(realRequestCommand.Name);
                                        PLog.VT("Error: Command Timeout, aborting (NOT continuing the next command) connected=" + lanrotorAbstractConnectionModule.IsConnected);
                                        // Printing aborted if receive no response from printer
                                        if (!HasDsResponse(realRequestCommand))
                                        {
                                            throw new PrintException("BadConnection", "Command sequence request timeout");
                                        }
                                    }
                                    if (lanrotorResponse != null)
                                    {
                                        // Call back when receive the response not matched
                                        if (!DataTransferHelper.IsMatched(lanrotorResponse.Name, realRequestCommand.Name))
                                        {
                                            lanrotorAbstractPrinter.ExceptionCallback?.OnResponseNotMatchedError(realRequestCommand.Name, lanrotorResponse.Name);
                                            PLog.VT("Error: response " + lanrotorResponse.Name +  "  not matched with " + realRequestCommand.Name);
                                            throw new PrintException("BadConnection", "Command response doesn't match request");
                                        }
                                        else
                                        {
                                            PLog.VT("response " + lanrotorResponse.Name +  "  matched with request " + realRequestCommand.Name);
                                        }
                                    }
                                }
                                // Progress is updated only after the reply checks pass, under the
                                // same lock that Clear takes.
                                lock (lanrotorAbstractPrinter)
                                {
                                    _commandOKCount = index + 1;
                                    PLog.VT("Command Send Finished Count:" + _commandOKCount);
                                    PLog.VT("Command Total Count:" + _commandTotalCount);
                                    PLog.VT("Print Progress:" + GetPrintingProgress() + "%");
                                    lanrotorAbstractPrinter.PrinterCallback?.PrintProgressUpdate(GetPrintingProgress());
                                }
                                if (HasDsResponse(realRequestCommand))
                                {
                                    DSResponse dsResponse = null;
                                    if (lanrotorResponse != null)
                                    {
                                        // The remaining length is logged, and for SG the reply's
                                        // column count and serial are checked against this send.
                                        dsResponse = lanrotorResponse.DSResponseParse();
                                        PLog.VT("Length Left:" + dsResponse.Length +  " mm");
                                        if (realRequestCommand.Name == "SG")
                                        {
                                            leftColumnsLastSG = dsResponse.ColumnLeft;
                                            byte sgSerial = dsResponse.SGSerial;
                                            PLog.VT(">>>>>>>>>>>>>> SG Serial of Response:" + sgSerial);
                                            // A serial that differs from the one just stamped
                                            // aborts the run, even if the reply name matched.
                                            if (sgSerial != sendingSerial)
                                            {
                                                lanrotorAbstractPrinter.ExceptionCallback?.OnResponseNotMatchedError(realRequestCommand.Name, lanrotorResponse.Name);
                                                PLog.VT(string.Format(">>>>>>>>>>>>>> Error: response serial {0}  not matched with sender {1}", sgSerial, sendingSerial));
                                                throw new PrintException("BadConnection",  string.Format("Response serial {0} doesn't match with sender {1}", sgSerial, sendingSerial));
                                            }
                                            else
                                            {
                                                PLog.VT(">>>>>>>>>>>>>> SG Serial is matched on the " + sendingSerial + " th SG");
                                            }
                                        }
                                    }
                                    // 发送SG数据、尺寸之误
                                    if (dsResponse == null || dsResponse.IsValidationError())
                                    {
                                        PLog.VT("OnDataValidationError:" + dsResponse?.IsValidationError());
                                        // Resends the same command with the same serial. A break
                                        // on the first good reply leaves repeat below 5, so repeat
                                        // reaches 5 only after five failed sends, where a null or
                                        // still-invalid reply each counts as a failure.
                                        int repeat = 0;
                                        // Repeat sending the print data while data validation error
                                        while(repeat < 5)
                                        {
                                            CheckAndCancelPrint();
                                            PLog.VT("OnDataValidationError: Send SG again, repeat " + (repeat + 1));
                                            LanroTorResponse resp = await realRequestCommand.ExecuteAsync(lanrotorAbstractConnectionModule);
                                            CheckAndCancelPrint();
                                            if (resp != null)
                                            {
                                                DSResponse dsResponse2 = resp.DSResponseParse();
                                                if (dsResponse2 != null && !dsResponse2.IsValidationError())
                                                {
                                                    if (realRequestCommand.Name == "SG")
                                                    {
                                                        // The accepted reply gives the columns left and must echo the SG's serial.
                                                        leftColumnsLastSG = dsResponse2.ColumnLeft;
                                                        if (dsResponse2.SGSerial != sendingSerial)
                                                        {
                                                            lanrotorAbstractPrinter.ExceptionCallback?.OnResponseNotMatchedError(realRequestCommand.Name, resp.Name);
                                                            throw new PrintException("BadConnection", string.Format("Response serial {0} doesn't match with sender {1}", dsResponse2.SGSerial, sendingSerial));
                                                        }
                                                    }
                                                    dsResponse = dsResponse2;
                                                    break;
                                                }
                                                dsResponse2 = null;
                                            }
                                            repeat++;
                                            resp = null;
                                        }
                                        if (repeat == 5)
                                        {
                                            lanrotorAbstractPrinter.ExceptionCallback?.OnPrintDataValidationError();
                                            throw new PrintException("BadConnection", "Too many retries for data validation errors.");
                                        }
                                    }
                                    else
                                    {
                                        PLog.VT("DS data validation OK");
                                    }

                                    // dsResponse is non-null here, since the retry loop either
                                    // stored a valid reply or threw.
                                    if (!dsResponse.IsTypeValid())
                                    {
                                        PLog.VT("OnTypeInvalid:" + dsResponse.Type);
                                        lanrotorAbstractPrinter.ExceptionCallback?.OnMaterialTypeError();
                                        throw new LanrotorException("OnTypeInvalid:" + dsResponse.Type);
                                    }

                                    // The printer checks its status from the accepted DS reply;
                                    // anything it throws ends the run through the catch blocks.
                                    lanrotorAbstractPrinter.CheckStatus(dsResponse);
                                    dsResponse = null;
                                }

                                command = null;
                                realRequestCommand = null;
                                lanrotorResponse = null;
                            }
                        }
                        originalCommands = null;
                    }
                }
                catch (LanrotorException ve)
                {
                    // Reports PrintOver(false) before rethrowing. PrintException and
                    // OperationCanceledException are rethrown below without this callback.
                    PLog.VT("Printing Occurs Error, exit print:" + ve);
                    lanrotorAbstractPrinter.PrinterCallback?.PrintOver(false, ve);
                    throw ve;
                }
                catch (PrintException)
                {
                    throw;
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (IOException ioe)
                {
                    // For some of the printers, it will enter this code even when the connection is normal.
                    if (sendingSerial > 0)
                    {
                        // The exception is wrapped only while the serial counter is nonzero.
                        // Otherwise the original IOException reaches the caller without a
                        // PrintOver callback.
                        throw new PrintException("BadConnection", ioe.Message);
                    }
                    throw;
                }
                catch(Exception e)
                {
                    // Any other exception reports PrintOver(false) and is rethrown.
                    PLog.VT("Other Errors in Printing, exit print:" + e);
                    lanrotorAbstractPrinter.PrinterCallback?.PrintOver(false, e);
                    throw e;
                }
                finally
                {
                    // Remove the event listeners of LanrotorAbstractPrinter
                    lanrotorAbstractPrinter.ContinueEvent -= ContinuePrint;
                    // The finally block runs on success and on every failure. It removes both
                    // handlers, calls the printer's CancelPrinting, and clears the queue and
                    // counters for the next run.
                    lanrotorAbstractPrinter.CancelEvent -= CancelPrinting;
                    lanrotorAbstractPrinter.CancelPrinting();
                    Clear();
                }
                PLog.VT("Print Over.");
                // Reached only when the loop finishes without an exception.
                lanrotorAbstractPrinter.PrinterCallback?.PrintOver(true, null);
            }, _token);
            try
            {
                PLog.VT("About to wait for the print to complete...");
                // TaskCanceledException derives from OperationCanceledException, so a task
                // cancelled before it starts is also caught below.
                await printTask;
            }
            catch (OperationCanceledException)
            {
                PLog.VT("Printing has been canceled");
                lanrotorAbstractPrinter.PrinterCallback?.PrintCanceled();
                throw;
            }
            PLog.VT("Print Task status is now:" + printTask.Status);
        }

        /// <summary>
        /// Joins the current image bytes and then the next ones, and builds one SG at X 0 and Y 0
        /// with the shared width and the summed height. For example, heights 10 and 20 give 30. The
        /// original X and Y values are not carried over.
        /// </summary>
        private AbstractCommand MergeCommands(SGParameterData currentCmd,  SGParameterData nextCmd)
        {
            int w = DataTransferHelper.ConvertFourASCIIBytesToDecimal(currentCmd.W);
            int h = DataTransferHelper.ConvertFourASCIIBytesToDecimal(currentCmd.H);
            int h2 = DataTransferHelper.ConvertFourASCIIBytesToDecimal(nextCmd.H);
            byte[] datas = new byte[currentCmd.DATA.Length + nextCmd.DATA.Length];
            currentCmd.DATA.CopyTo(datas, 0);
            nextCmd.DATA.CopyTo(datas, currentCmd.DATA.Length);
            return  ParameterizedCommandBuilder.SGCommandBuilder(0, 0, w, h + h2, datas); 
        }


        /// <summary>
        /// Only DS and SG replies carry a DS payload that is parsed, validated and checked for
        /// serials.
        /// </summary>
        private bool HasDsResponse(AbstractCommand command)
        {
            return command.Name == "DS" || command.Name == "SG";

        }
        /// <summary>
        /// Throws OperationCanceledException once CancelPrinting has run, which ends the worker
        /// through its catch blocks.
        /// </summary>
        private void CheckAndCancelPrint()
        {
            if (_token != null && _token.IsCancellationRequested)
            {
                _token.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Cancelling _cts also cancels the connection module, since it holds the same source.
        /// </summary>
        private void CancelPrinting(object sender, EventArgs e)
        {
            _cts?.Cancel();
        }

        private void ContinuePrint(object sender, EventArgs eventArgs)
        {
            // Releases one waiting WaitOne in the send loop.
            _suspendWait.Set();
            PLog.VT("Continue the printing.");
        }
    }
}
