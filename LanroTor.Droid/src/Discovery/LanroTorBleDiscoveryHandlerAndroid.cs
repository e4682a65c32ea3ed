/*
 * Decides whether a BLE discovery result is a supported printer by its advertised name, and if so
 * wraps the scanned Android device in a BLE module and printer returned as a detected result.
 * Anything else, including an exception, ends as no printer detected.
 */
using Android.Util;
using Connectivity.Droid.Discovery;
using LanroTor.Core.Utils;
using LanroTor.Droid.Printers;

using Valrenia.POVX.Discovery;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Print;

namespace LanroTor.Droid.Discovery
{
    public class LanroTorBleDiscoveryHandlerAndroid<TDR> : IDiscoveryHandler<TDR> where TDR : IDiscoveryResult
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used.
        /// </summary>
        private readonly IDiscoveryConsumer<TDR> _step;

        public LanroTorBleDiscoveryHandlerAndroid()
        { }

        public LanroTorBleDiscoveryHandlerAndroid(IDiscoveryConsumer<TDR> step)
        {
            _step = step;
        }

        /// <summary>
        /// Handle discovery result
        /// </summary>
        /// <param name="discoveryResult">discovery result</param>
        /// <returns>result handle by printer</returns>
        public HandlerResult<TDR> Handle(TDR discoveryResult)
        {
            try
            {
                // Only BleResult is examined; BleServicesResult always yields no printer.
                if (discoveryResult is BleResult)
                {
                    var res = discoveryResult as BleResult;
                    // Advertisements without a device name skip the prefix check and fall through
                    // to the no-printer result.
                    if (res != null && res.scanResult.ScanRecord.DeviceName != null)
                    {
                        string deviceName = res.scanResult.ScanRecord.DeviceName;

                        // A device is supported when its advertised name starts with a supported
                        // type prefix, compared case-sensitively and ordinally. The first match
                        // wins.
                        foreach (string printerType in Global.PRINTER_TYPES_SUPPORTED )
                        {
                            if (deviceName.StartsWith(printerType, System.StringComparison.Ordinal))
                            {
                                // The printer is built over a module holding the Android device
                                // from this scan result.
                                var ble = new LanrotorAndroidBleModule(res.scanResult.Device);
                                var printer = new LanrotorAndroidBlePrinter(ble);
                                return HandlerResult<TDR>.PrinterDetected(printer);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // An exception, for example from a result with no scan record, is only logged, so
                // discovery carries on.
                Log.Verbose("LanroTorDiscoveryHandlerAndroid", "[Handle catch][" + e.ToString() + "]");
            }
            // Reached for non-BleResult input, a missing name, no matching prefix, or a caught
            // exception.
            return HandlerResult<TDR>.NoPrinterDetected();
        }

    }

}
