/*
 * Starts advertisement-based status updates for a BLE printer. SetNotify creates the module's
 * scanner on first use, registers the node and starts scanning, and StopScan halts that scanner.
 */
using System;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Status;
using LanroTor.Core.Printers;

namespace LanroTor.Droid.Printers
{
    public class LanrotorAndroidBleStatus : LanrotorAbstractStatus
    {
        public LanrotorAndroidBleStatus(LanrotorAndroidBlePrinter printer) : base(printer)
        {
        }

        public override bool SetNotify(string id, bool notify)
        {
            // Returns false for an unknown id, a non-BLE module or any exception during setup, and
            // true once scanning has started.
            var node = FindNodeById(id);
            if (node == null)
                return false;

            var bleModule = Printer.ConnectionModule as LanrotorAndroidBleModule;
            if (bleModule == null)
            {
                PLog.VTM("Unable to setup BLE status scan, LanrotorAndroidBleModule is not present");
                return false;
            }

            var connManager = Printer.ConnectionManager;
            // Locking the module makes concurrent callers share one scanner instead of each
            // creating their own.
            lock (bleModule)
            {
                try
                {
                    if (bleModule.AdScanner == null)
                        bleModule.AdScanner = new LanrotorAndroidBleScanner(this, bleModule.Device.Address, connManager);
                    bleModule.AdScanner.UpdateNotifiableNodes(id, node, notify, bleModule.AdScanner.Status, bleModule.AdScanner.NotifyNodes);
                    // Calling this again for each node resubscribes the scan handler only once.
                    bleModule.AdScanner.StartScan();
                    return true;
                }
                catch (Exception e)
                {
                    PLog.VT("Unable to setup BLE status scan: " + e.ToString());
                    return false;
                }
            }
        }

        public void StopScan()
        {
            var bleModule = Printer.ConnectionModule as LanrotorAndroidBleModule;
            if (bleModule == null)
                return;

            try
            {
                // If no scanner was ever created, this throws, and the exception is logged rather
                // than passed on.
                bleModule.AdScanner.StopScan();
            }
            catch (Exception e)
            {
                PLog.VT(e.ToString() ?? "");
            }
        }
    }
}
