/*
 * Implements IPrintRequests on top of a LanrotorAbstractPrinter and its connection module. It
 * reports fixed cut distances and forwards connection and handshake queries. It also turns a list
 * of labels into one command queue, which runs through the printer's command sequence client. For
 * die-cut material, each label is preceded by the shared WO, DS and DT commands, and an optional
 * XT closes the batch.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Print;
using LanroTor.Core.Commands;
using LanroTor.Core.Labels;
using LanroTor.Core.Printers;
using LanroTor.Core.Printers.Responses;
using LanroTor.Core.Utils;

namespace LanroTor.POVX.Printers.Print
{
    public class PrintRequestsHandler : IPrintRequests
    {
        private readonly LanrotorAbstractPrinter          printer;
        private readonly LanrotorAbstractConnectionModule connectionModule;
        /// <summary>
        /// These four command objects are built once and enqueued again for every die-cut label, so
        /// the same instances can appear many times in one queue.
        /// </summary>
        private readonly ParameterizedCommand            wo;
        private readonly GeneralCommand                  ds;
        private readonly GeneralCommand                  dt;
        private readonly GeneralCommand                  xt;

        public PrintRequestsHandler(LanrotorAbstractPrinter printer,
                                    LanrotorAbstractConnectionModule connectionModule) {
            this.printer           = printer;
            this.connectionModule  = connectionModule;
            wo     = new ParameterizedCommand("WO", new WOParameterData(0, 2), false);
            wo.SetLabelTypeUsed(MaterialTypeEnum.Diecut);
            ds     = new GeneralCommand("DS");
            ds.SetLabelTypeUsed(MaterialTypeEnum.Diecut);
            dt     = new GeneralCommand("DT");
            dt.SetLabelTypeUsed(MaterialTypeEnum.Diecut);
            xt     = new GeneralCommand("XT");
            xt.SetLabelTypeUsed(MaterialTypeEnum.Diecut);
        }
        /// <summary>
        /// Fixed at 124; PrintProcessor uses it as the offset at which a divider's cut is placed in
        /// the following label and as the length of the blank label used for a final cut.
        /// </summary>
        public int GetCutDistance() {
            return 124;
        }

        /// <summary>
        /// Together with the cut distance, this limits reusable leading margin in PrintProcessor to
        /// 124 - 56 = 68.
        /// </summary>
        public int GetMinCutDistance() {
            return 56;
        }

        public bool IsConnected()
        {
            return connectionModule.IsConnected;
        }

        public Task<bool> EnsureHandshakeAsync()
        {
            return printer.EnsureHandshakeAsync();
        }

        public Task<bool> PrepareForPrintingAsync()
        {
            // Not applicable in lanrotor
            return Task.FromResult(true);
        }

        public async Task PrintLabelsAsync(bool isDieCut, List<AbstractLabel> labels, bool cutAfter,
                                           Task<bool> handshakeTask,
                                           CancellationToken cancelToken)
        {
            // Cancellation is checked here and again after the handshake, so a cancel during the
            // handshake wait stops the batch before anything runs. A false handshake result throws
            // IOException and nothing is sent.
            cancelToken.ThrowIfCancellationRequested();
            ConcurrentQueue<AbstractCommand> queue = new ConcurrentQueue<AbstractCommand>();
            foreach (AbstractLabel label in labels)
            {
                if (isDieCut)
                {
                    queue.Enqueue(wo);
                    queue.Enqueue(ds);
                    queue.Enqueue(dt);
                }

                foreach (var command in label.CommandQueue)
                {
                    // Every label command is retagged with this batch's material type, replacing
                    // whatever type it had.
                    command.SetLabelTypeUsed(isDieCut ? MaterialTypeEnum.Diecut:MaterialTypeEnum.Consecutive);
                    queue.Enqueue(command);
                }
            }

            // XT is added once per batch, after all labels, and only for die-cut material.
            if (isDieCut & cutAfter)
            {
                queue.Enqueue(xt);
            }

            PLog.VTM($"Waiting for handshake results...");
            var handshakeState = await handshakeTask;
            if (!handshakeState) {
                throw new IOException("POVX handshake failed");
            }
            cancelToken.ThrowIfCancellationRequested();
            await CommandSequenceClient.GetCommandSequenceClient(printer).AddCommandQueue(queue).ExecuteAsync(connectionModule, 0);
        }
    }
}
