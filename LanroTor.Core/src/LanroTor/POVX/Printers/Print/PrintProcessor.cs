/*
 * Drives one print job to the printer page by page, starting from whatever completion state it is
 * given. Process walks the job composer's elements, pairs each page with a neighbouring divider,
 * and builds label queues for continuous (endless) or die-cut material. It sends those queues
 * through IPrintRequests and passes every new completion state to the handler. For continuous
 * material, FillDelegatedCuts and GetReuseMaterialLength work out where earlier cuts fall inside
 * the next label and how much leading margin can absorb feed distance, and PrintEndless splits the
 * label at those points. Cancellation and printer errors are rethrown as job-specific exceptions.
 */
using LanroTor.Core.Commands;
using LanroTor.Core.Labels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Print;
using Valrenia.POVX.Printers.Print.Errors;
using LanroTor.Core.Printers;
using LanroTor.Core.Printers.Responses;
using LanroTor.Core.Utils;

namespace LanroTor.POVX.Printers.Print
{
    public class PrintProcessor : IPrintProcessor
    {
        private readonly PrintJob                                  job;
        private readonly EventHandler<JobCompletionArgs>           handler;
        private readonly IPrintRequests                            printer;
        /// <summary>
        /// Taken once from the job's token source at construction, so every cancellation check in
        /// Process and every send to the printer observes the same token.
        /// </summary>
        private readonly System.Threading.CancellationToken        cancelToken;
        
        public PrintProcessor(IPrintJob job, EventHandler<JobCompletionArgs> handler, IPrintRequests printer)
        {
            // The cast throws InvalidCastException for any IPrintJob that is not a PrintJob.
            this.job     = (PrintJob) job;
            this.handler = handler;
            this.printer = printer;
            cancelToken = job.CancelTokenSource.Token;
        }

        /// <summary>
        /// Each loop pass prints one page or the final divider and replaces completion with the
        /// next state, so the handler sees every intermediate state until the config reports
        /// completion or a break ends the loop.
        /// </summary>
        public async Task Process(PrintCompletion completion)
        {
            // A job that is already finished is only reported back to the handler, and nothing is
            // sent.
            if (completion.IsCompleted) {
                PLog.VTM($"1e{completion}");
                handler(this, new JobCompletionArgs(job, completion));
                return;
            }

            // A disconnected printer gets one 300 ms grace period; if it is still disconnected,
            // the method returns without throwing or reporting, so the job's state is unchanged.
            if (!printer.IsConnected()) {
                PLog.VTM($"{job.Id}: 2e - not connected, waiting for 300ms for ...");
                // wait for printer to connect
                await Task.Delay(300);
                if (!printer.IsConnected()) {
                    PLog.VTM("2e2 - still not connected, aborting");
                    return;
                }

                PLog.VTM($"Connection established, continuing with print job {job.Id}");
            }
            // Simply wait a moment for the printer to buffer the labels.
            // This saves us from needing to get fancy with BT busy waits.
            await Task.Delay(600);
            var content  = job.Content;
            var composer = job.Composer;
            try {
                while (!completion.IsCompleted) {
                    cancelToken.ThrowIfCancellationRequested();
                    // check in parallel
                    var   handshakeTask   = printer.EnsureHandshakeAsync();
                    var   completed       = completion.CompletedElements;
                    var   nextToPrint     = completed;
                    // When a page is pending, the count steps back by one so that nextToPrint
                    // points at the divider before the page; e.g. CompletedElements 4 with
                    // IsPageNext gives nextToPrint 3 and the page at element 4.
                    if (completion.IsPageNext)
                        nextToPrint -= 1;
                    PLog.VTM("nextToPrint=" + nextToPrint);
                    var   isDieCut        = content.Config.IsDieCut;
                    // Die-cut material consults the divider after the page (offset 2, so element 5
                    // in the example above), which decides whether to cut after it.
                    var   divIndex        = nextToPrint + (isDieCut ? 2 : 0);
                    var   div             = composer.GetElement(divIndex);
                    var   divType         = content.Config.GetDividerAtElement(divIndex);
                    // The divider is the last composer element, so there is no page left to print.
                    if (nextToPrint + 1 == composer.ElementCount) {
                        // Reached end of content -- send the last divider and complete
                        if (isDieCut) {
                            // Should not happen
                            PLog.VTM("FIXME: Reached invalid state 5!");
                            break;
                        }

                        if (div.IsCut) {
                            // Send last cut without printing anything
                            var delegatedCuts = new List<int>();
                            FillDelegatedCuts(nextToPrint, delegatedCuts);
                            var   labelLen   = printer.GetCutDistance();
                            // A blank label exactly one cut distance long (124 with
                            // PrintRequestsHandler) gives the pending cut a place to land: the cut
                            // distance PrintEndless appends equals the label's full height, so the
                            // label is queued whole, followed by the cut marker.
                            var   fakeLabel  = new SingleLabel(0, 0, 8, labelLen, new byte[labelLen], false);
                            await PrintEndless(div, fakeLabel, divType, 0, delegatedCuts, false, handshakeTask);
                        }
                        else if (div.Width > 0) {
                            PLog.VTM($"Adding last space divider: {divType}x{div.Width}");
                            var lastSpace = new List<AbstractLabel>
                                                {new LineLabel(divType, div.Width)};
                            await printer.PrintLabelsAsync(false, lastSpace, false, handshakeTask,cancelToken);
                        }
                        // For the final divider, completion moves one element past the stored
                        // count.
                        handler(this, new JobCompletionArgs(job, content.Config.CompletionFromInt(completed + 1)));
                        break;
                    }
                    var    page          = composer.GetElement(nextToPrint + 1);
                    var    label         = new SingleLabel(0, 0, page.Width, page.Height, page.BinaryContent, true);
                    if (!isDieCut) {
                        // Calculate len and cut dist for auto-cutter
                        var  emptyLeadingLength = 0;
                        var  delegatedCuts      = new List<int>();
                        // Only the first page can use its leading blank area
                        // (Bitmask.ContentStart) to shift the cut; later pages instead collect
                        // cuts still owed by earlier dividers.
                        if (nextToPrint == 0) {
                            var  bitmask  = ((IPrintJobBitmaskElement) page).Bitmask;
                            if (bitmask.ContentStart > 0) {
                                // We have margin at the beginning, make use of it for adjusting by fractions
                                emptyLeadingLength = bitmask.ContentStart;
                                PLog.VTM($"emptyLeadingLength={emptyLeadingLength}");
                            }
                        }
                        else
                            FillDelegatedCuts(nextToPrint, delegatedCuts);
                        await PrintEndless(div, label, divType, emptyLeadingLength, delegatedCuts, nextToPrint==0, handshakeTask);
                        // send completion event
                        completion = content.Config.CompletionFromInt(nextToPrint + 2);
                        handler(this, new JobCompletionArgs(job, completion));
                    }
                    else {
                        // lastCut is true when only the trailing divider remains after this page;
                        // it forces a cut and lets completion skip over that divider (+3 instead
                        // of +2).
                        var  lastCut = nextToPrint + 3 == composer.ElementCount;
                        await PrintDieCut(label, div.IsCut | lastCut,handshakeTask);
                        // send completion event
                        completion = content.Config.CompletionFromInt(nextToPrint + (lastCut ? 3 : 2));
                        handler(this, new JobCompletionArgs(job, completion));
                    }
                }
            }
            catch (OperationCanceledException e) {
                // Both cancellation paths, the token and a PrintException whose ErrorId is
                // "PrintCanceled", surface as PrintJobCanceledException; any other PrintException
                // keeps its ErrorId inside a PrintJobException.
                PLog.VTM($"Print canceled, rethrowing as PrintCanceledException for {job.Id}");
                throw new PrintJobCanceledException(job.Id, e.Message);
            }
            catch (PrintException e) {
                PLog.VTM($"Print error for {job.Id}: [{e.ErrorId}], wrapping and rethrowing: {e}");
                if (e.ErrorId == "PrintCanceled")
                    throw new PrintJobCanceledException(job.Id, e.Message);

                throw new PrintJobException(job.Id, e.ErrorId, e.Message);
            }
            catch (LanrotorException e) {
                // The open-cover case is matched by exact message text, and the rethrow is delayed
                // by 5 s.
                if("Printer cabin is open, printer not ready." == e.Message)
                {
                    PLog.VTM("Printing failed due to open cover, waiting 5000ms to allow BLE status update...");
                    await Task.Delay(5000);
                }
                else
                    PLog.VTM("Printing failed: LANROTOR_EXCEPTION: "+e?.ToString());
                throw;
            }
            catch (Exception e) {
                PLog.VTM($"Print failed for {job.Id} : {e}");
                throw;
            }
        }

        /// <summary>
        /// Walks backwards from the divider at initialIndex, adding up the heights of non-cut
        /// elements. For every cut element met before that sum reaches the cut distance, it records
        /// cutLen - height, the offset into the coming label at which that earlier cut falls.
        /// Example with cut distance 124: a divider of height 20 plus a previous page of 50 gives
        /// 70, and a cut element before them records 54. The list is sorted ascending for
        /// PrintEndless.
        /// </summary>
        private void FillDelegatedCuts(int initialIndex, List<int> delegatedCuts)
        {
            var div       = job.Composer.GetElement(initialIndex);
            var height    = div.Height;
            var go        = initialIndex - 1;
            var cutLen    = printer.GetCutDistance();
            while (go >= 0 && height < cutLen) {
                var prev = job.Composer.GetElement(go);
                if (prev.IsCut)
                    delegatedCuts.Add(cutLen - height);
                else
                    height += prev.Height;
                go--;
            }
            delegatedCuts.Sort();
        }

        /// <summary>
        /// Builds the queue for one continuous-material page: an optional divider element first,
        /// then the label split at each delegated offset with a zero-width Slash line after each
        /// piece, all sent as one non-die-cut batch.
        /// </summary>
        private Task PrintEndless(IPrintJobElement div, SingleLabel label, SplitLineEnum divType,
                                int emptyLeadingLength, List<int> delegatedCuts, bool isFirstLabel,
                                Task<bool>  handshakeTask)
        {
            var     preQueue   = new List<AbstractLabel>();
            var     cutDist    = printer.GetCutDistance();
            var     reuseMaterialLength = GetReuseMaterialLength(emptyLeadingLength);
            // Leading margin is reused only for a cut or whitespace divider. The label keeps only
            // its part after the first reuseMaterialLength units, and for a cut the cut distance
            // shrinks by the same amount, e.g. 124 - 40 = 84.
            if (reuseMaterialLength > 0 && (div.IsCut || divType == SplitLineEnum.WhiteSpace))
            {
                if (div.IsCut)
                    cutDist = Math.Max(0, cutDist - reuseMaterialLength);
                PLog.VTM($"reuseMaterialLength={reuseMaterialLength}, cutDist={cutDist}");
                label   = label.SplitTwoLabels(reuseMaterialLength, false, true)[1];
            }
            if (div.IsCut)
                delegatedCuts.Add(cutDist);
            else if (divType == SplitLineEnum.WhiteSpace) {
                // A whitespace divider adds a margin of its own height only when no leading margin
                // was trimmed off.
                if (reuseMaterialLength == 0)
                    preQueue.Add(new MarginLabel(8, div.Height));
            }
            else if (div.Width > 0)
                preQueue.Add(new LineLabel(divType, div.Width));
            var     origLen    = label.Height;
            var     cutOff     = 0;
            // Cuts are absolute offsets from the label's start, and cutOff turns each into an
            // offset within the remaining piece. Example: height 300 with cuts [54, 124] gives
            // pieces of 54 and 70, each followed by a Slash, then the remaining 176. A cut beyond
            // the remaining height ends the loop and is not queued.
            foreach (var nextCut in delegatedCuts)
            {
                var cut = nextCut - cutOff;
                PLog.VTM($"cut={cut}, nextCut={nextCut}, cutOff={cutOff}, heightLeft={origLen}");
                if (cut > origLen)
                    break;
                if (cut == 0) {
                    // A cut at offset 0 becomes a Slash before any content, except on the first
                    // label, where it is dropped.
                    if (isFirstLabel)
                        continue;
                    preQueue.Add(new LineLabel(SplitLineEnum.Slash, 0));
                    continue;
                }
                // A cut exactly at the end queues the whole label and sets it to null, so it is
                // not appended a second time after the loop.
                if (cut == origLen) {
                    label.ConstructLabel();
                    preQueue.Add(label);
                    preQueue.Add(new LineLabel(SplitLineEnum.Slash, 0));
                    label = null;
                    break;
                }
                var parts = label.SplitTwoLabels(cut, true, true);
                parts[0].ConstructLabel();
                preQueue.Add(parts[0]);
                preQueue.Add(new LineLabel(SplitLineEnum.Slash, 0));
                label = parts[1];
                cutOff   += cut;
                origLen  -= cut;
            }
            if (label != null) {
                label.ConstructLabel();
                preQueue.Add(label);
            }
            return printer.PrintLabelsAsync(false, preQueue, false,handshakeTask,cancelToken);
        }

        /// <summary>
        /// Caps how much leading margin may stand in for feed distance. With cut distance 124 and
        /// minimum 56, minDist is 68: leading 40 gives 40, 90 gives 68, 200 gives 124, and 0 or
        /// less gives 0.
        /// </summary>
        private int GetReuseMaterialLength(int emptyLeadingLength) {
            var cutDist = printer.GetCutDistance();
            var minDist = cutDist - printer.GetMinCutDistance();
            if (emptyLeadingLength <= 0)
                return 0;
            if (emptyLeadingLength >= cutDist)
                return cutDist;
            if (emptyLeadingLength >= minDist)
                return Math.Max(0, minDist);
            return emptyLeadingLength;
        }

        /// <summary>
        /// Die-cut labels go out one per call, with XT queued after the label only when
        /// cutAfterLabel is set.
        /// </summary>
        private Task PrintDieCut(SingleLabel label, bool cutAfterLabel, Task<bool> handshakeTask)
        {
            label.ConstructLabel();
            var         queue   = new List<AbstractLabel> {label};
            return printer.PrintLabelsAsync(true, queue, cutAfterLabel,handshakeTask,cancelToken);
        }
    }
}
