/*
 * Gives the shared Thermomark driver its Android pieces. Each folder lookup reads the Context
 * passed to the constructor. Each conversion call passes its arguments to the matching
 * ThermomarkConverter routine, with the model enum cast to int, and returns the native result code
 * unchanged. InitHandlers registers a single handler for Bluetooth classic results. That handler
 * turns a device into a ThermomarkPrinterDroid bound to this driver only when its name begins with
 * one of the family's model names, and reports no printer for any other device.
 */
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using ThermomarkOld.Core.Driver;
using ThermomarkOld.Droid.Discovery.BluetoothClassic;
using ThermomarkNative;
using Valrenia.POVX.Discovery;

namespace ThermomarkOld.Droid.Driver
{
    /// <summary>
    /// Android driver: files and cache folders come from the Context, the conversion routines from
    /// the native library, and its handler turns bonded Thermomark printers into printers.
    /// </summary>
    public class ThermomarkDriverDroid : ThermomarkDriver
    {
        /// <summary>
        /// Read on every folder lookup, so a null context makes those lookups throw.
        /// </summary>
        private readonly Context context;

        public ThermomarkDriverDroid(Context context)
        {
            this.context = context;
        }

        public override void InitHandlers(IDiscoveryManagerCallback callback)
        {
            // Each created printer shares this driver, the adapter that reported the device, and
            // the device's address and name; matching is by name prefix only, so "X-100B" matches
            // a model named "X-100".
            callback.AddHandler(new DelegateHandler<BtResult>(r =>
            {
                // Other devices of the printer class are left to other handlers.
                if (!ThermomarkPrinterFamily.Instance.ModelNames.Any(model => r.Name.StartsWith(model)))
                {
                    return HandlerResult<BtResult>.NoPrinterDetected();
                }

                return HandlerResult<BtResult>.PrinterDetected(new ThermomarkPrinterDroid(this, r.Adapter, r.Address, r.Name));
            }));
        }

        public override string GetFilesDir()
        {
            return context.FilesDir.AbsolutePath;
        }

        public override string GetCacheDir()
        {
            return context.CacheDir.AbsolutePath;
        }

        public override int MergeRasters(List<string> stringArray, string outputFile)
        {
            // Returns whatever code the native library gives; no checking is added here.
            return ThermomarkConverter.MergeRasters(stringArray, outputFile);
        }

        public override int ImageToRasterBitmapFile(Thermomark model, string jobId, string pageName,
            string bitmapFilePath, int copies, string aparams, string outputFile, string logFile)
        {
            // The native side receives the model as its underlying integer value, so renumbering
            // or reordering the enum changes what the library is given.
            return ThermomarkConverter.ImageToRasterBitmapFile((int)model, jobId, pageName, bitmapFilePath, copies,
                aparams, outputFile, logFile);
        }

        public override int ImageToRasterBitmapRgba8888(Thermomark model, string jobId, string pageName,
            nint pixels, int width, int height, int stride, int copies, string aparams, string outputFile, string logFile)
        {
            // The pixel pointer is passed through as is, so the buffer it points to must stay
            // valid until the native call returns.
            return ThermomarkConverter.ImageToRasterBitmapRgba8888((int)model, jobId, pageName, pixels, width, height,
                stride, copies, aparams, outputFile, logFile);
        }

        public override int RasterToCab(Thermomark model, string jobId, string pageName,
            string inputFile, int copies, string aparams, string outputFile, string logFile)
        {
            return ThermomarkConverter.RasterToCab((int)model, jobId, pageName, inputFile, copies, aparams, outputFile,
                logFile);
        }

        public override int RasterToM14(Thermomark model, string jobId, string pageName,
            string inputFile, string aparams, string outputFile, string logFile)
        {
            // Unlike the other page conversions, this one takes no copy count.
            return ThermomarkConverter.RasterToM14((int)model, jobId, pageName, inputFile, aparams, outputFile, logFile);
        }
    }
}
