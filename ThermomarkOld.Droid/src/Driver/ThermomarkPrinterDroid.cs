/*
 * Sends print files to one bonded Thermomark printer on Android. SendPrintJob reads the whole file
 * into memory and opens a Bluetooth connection, turning any connect failure into
 * ThermomarkConnectionException. It then writes the bytes and closes the connection again once it
 * was opened. The constructor builds one connection manager, a native print manager and a queue
 * manager over that native manager, and fills the base class fields with the first two. Being
 * bonded and being discovered both mean that the adapter lists this address among its bonded
 * devices.
 */
using System;
using System.IO;
using System.Linq;

using Android.Bluetooth;
using ThermomarkOld.Core.Driver;
using ThermomarkOld.Core.Errors;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Storage.Core;

namespace ThermomarkOld.Droid.Driver
{
    /// <summary>
    /// Thermomark printer bonded over Bluetooth classic; each print file goes over a connection
    /// of its own.
    /// </summary>
    public class ThermomarkPrinterDroid : AbstractThermomarkPrinter, IStorablePrinter
    {
        private readonly BluetoothAdapter adapter;
        private readonly ThermomarkDroidBtcConnectionManager btcConnectionManager;
        private readonly PrintQueueManager printQueueManager;

        public ThermomarkPrinterDroid(ThermomarkDriver driver, BluetoothAdapter adapter, string address, string name)
            : base(driver, address, name)
        {
            this.adapter = adapter;
            btcConnectionManager = new ThermomarkDroidBtcConnectionManager(adapter, address);
            _connectionManager = btcConnectionManager;
            _nativePrintManager = new ThermomarkPrintManagerDroid(this);
            // The queue manager wraps the native print manager, so that manager must already exist
            // here.
            printQueueManager = new PrintQueueManager(_nativePrintManager);
        }

        public override IPrinterSerializer PrinterSerializer { get; } = new ThermomarkPrinterSerializer();

        /// <summary>
        /// Throws ThermomarkConnectionException when the printer cannot be reached.
        /// </summary>
        public override void SendPrintJob(string prnFilePath)
        {
            // Read before connecting, so a missing or unreadable file fails without opening a
            // socket.
            var data = File.ReadAllBytes(prnFilePath);

            try
            {
                btcConnectionManager.Connect();
            }
            catch (Exception e)
            {
                PLog.VTM($"Unable to connect to {Address}: {e.Message}");
                throw new ThermomarkConnectionException(this);
            }

            try
            {
                btcConnectionManager.Write(data);
                PLog.VTM($"Sent {data.Length} bytes of {prnFilePath} to {Address}");
            }
            finally
            {
                // Runs whether or not the write throws, so no socket stays open after a failed
                // send.
                btcConnectionManager.Disconnect(false);
            }
        }

        public override bool IsBonded()
        {
            // False when the adapter or its bonded list is null; addresses are compared by exact
            // string equality.
            return adapter?.BondedDevices?.Any(d => d.Address == Address) == true;
        }

        /// <summary>
        /// The passive discovery lists bonded devices only, so a bonded printer is a discovered one.
        /// </summary>
        public override bool IsDiscovered()
        {
            return IsBonded();
        }

        public override IPrintQueueManager GetPrintQueueManager()
        {
            return printQueueManager;
        }
    }
}
