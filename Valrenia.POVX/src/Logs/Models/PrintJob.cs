/*
 * Collects one print job's diagnostics as labelled properties, which the base model's
 * GetLogFileLines renders and sorts by Position. Constructing it with a printer subscribes to
 * status map updates and calls SetNotify(..., true) on the material order number path. The first
 * non-empty number received is stored, after which the subscription is dropped and the status
 * object's StopScan, if it has one, is invoked. Callers fill the other values through the Set
 * methods and BeginPrinting. Computed properties such as PrintingDelay and DriverVersion are
 * evaluated only when the lines are produced, and values set afterwards are not in them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Valrenia.POVX.Logs.Attributes;
using Valrenia.POVX.Models;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Print;
using Valrenia.POVX.Printers.Status;
using Xamarin.Essentials;
namespace Valrenia.POVX.Logs.Models
{
    public class PrintJob : AppLogsAbstractModel
    {
        private IPrinter _printer;
        private IStatus _status;
        private DateTime? _startPrintTime = null;


        public PrintJob(IPrinter printer)
        {
            _printer = printer;
            // With a null printer, no status is fetched and no order-number subscription exists.
            if (_printer != null)
            {
                _status = _printer.GetStatus();
                _status.Root.MapUpdated += SetOrderNumberEventHandler;
                _status.SetNotify("materials.povx_material.order_number", true);
            }
        }

        /// <summary>
        /// Rendered as "&lt;Id&gt; PrinterJob:: Id", the marker that
        /// AppLogsManager.GetLastPrinterJobInfo searches for; Position -1 places it right after the
        /// separator line at -100.
        /// </summary>
        [LogFileField(Label = "PrinterJob:", Position = -1)]
        public override string Name => Id ?? "";


        [LogFileField(Label = "Printer Address", Position = 0)]
        public string PrinterId => _printer.PrinterId;

        [LogFileField(Label = "Printer Model", Position = 1)]
        public string PrinterName => _printer.Name;

        [LogFileField(Label = "FW Version id",  Position = 2)]
        public string FirmwareVersion { get; protected set; } = _defaultValue;

        [LogFileField(Label = "App Version",  Position = 3)]
        public string AppVersion => VersionTracking.CurrentVersion + ", Build[" + VersionTracking.CurrentBuild + "]";

        [LogFileField(Label = "Device information", Position = 5)]
        public string DeviceName => DeviceInfo.Manufacturer + $"[{DeviceInfo.Name}]";

        [LogFileField(Label = "OS version", Position = 6)]
        public string OSVersion => DeviceInfo.Platform.ToString() + $"[{DeviceInfo.VersionString}]";

        [LogFileField(Label = "Driver Version", Position = 7)]
        public string DriverVersion => GetDriverVersion();

        [LogFileField(Label = "Device MaterialID", Position = 8)]
        public string DeviceMaterialID { get; protected set; } = _defaultValue;

        [LogFileField(Label = "Device MaterialID from JSON config", Position = 8)]
        public string DeviceMaterialIDFromJSON { get; protected set; } = _defaultValue;

        /// <summary>
        /// ShowIsEmpty false keeps this line out of the log until SetException assigns a value.
        /// </summary>
        [LogFileField(Label = "Exception message", Position = 100, ShowIsEmpty = false)]
        public string Error { get; protected set; } = null;

        /// <summary>
        /// Shares Position 6 with OSVersion, just as the two MaterialID properties share 8; the
        /// stable sort then keeps them in the order reflection returned them.
        /// </summary>
        [LogFileField(Label = "Initial parameters for print job", Position = 6)]
        public string PrintParameters { get; protected set; } = null;

        /// <summary>
        /// Has no LogFileField, so it is stored but never written by GetLogFileLines.
        /// </summary>
        public string MaterialName { get; protected set; } = null;

        /// <summary>
        /// Each list element is logged as its own line under this label.
        /// </summary>
        [LogFileField(Label = "Bitmap data", Position = 10)]
        public IList<string> BitmapData { get; protected set; } = new List<string>();

        [LogFileField(Label = "Sequence of package requests", Position = 11)]
        public IList<string> SequencePackages { get; protected set; } = new List<string>();


        /// <summary>
        /// Evaluated when read: BeginPrinting at 12:00:00.000 and logging at 12:00:01.250 yield
        /// "1250 ms"; the value stays null, and hidden, until BeginPrinting runs.
        /// </summary>
        [LogFileField(Label = "Printing Delay", Position = 12, ShowIsEmpty = false)]
        public string PrintingDelay => _startPrintTime.HasValue ? $"{(DateTime.Now - _startPrintTime.Value).TotalMilliseconds} ms" : null;


        public void SetException(System.Exception exc)
        {
            Error = exc.GetType().FullName + " ** " + exc.Message + " ** " + "\n " + exc.StackTrace;
        }

        public void SetFirmwareVersion(string version)
        {
            FirmwareVersion = version;
        }

        protected void SetMaterialId(string materialId)
        {
            // Null or empty ids are ignored, so the handler keeps listening until a non-empty
            // order number arrives.
            if (!string.IsNullOrEmpty(materialId))
            {
                DeviceMaterialID = materialId;

                // Unsubscribing keeps later status updates from overwriting the first id captured.
                _status.Root.MapUpdated -= SetOrderNumberEventHandler;

                // StopScan is looked up by name on the runtime type of the status object, so a
                // status without a public StopScan is left untouched.
                var t = _status.GetType();
                var mi = t.GetMethod("StopScan");
                mi?.Invoke(_status, null);
            }
        }

        public async Task SetBitmap(IList<AbstractBitmap> bitmaps)
        {
            int quality = 100;

            // Only Android is handled: Mono.Android types are resolved by name through reflection,
            // and on other platforms, or for a null or empty list, BitmapData is not changed.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                int index = 1;
                var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(assInstance => assInstance.GetName().Name == "Mono.Android");

                Type bitmapType = assembly?.GetType("Android.Graphics.Bitmap");
                if (bitmapType != null && bitmaps?.Count > 0)
                {
                    try
                    {
                        Type bitmapConfigType = assembly?.GetType("Android.Graphics.Bitmap+Config");
                        Type bitmapCompressFormatType = assembly?.GetType("Android.Graphics.Bitmap+CompressFormat");

                        object bitmapConfig = bitmapConfigType.GetProperty("Argb8888", BindingFlags.Static | BindingFlags.Public).GetValue(null);

                        IList<int> colors = new List<int>();

                        foreach (var bitmap in bitmaps)
                        {
                            colors.Clear();
                            // Pixels are gathered row by row, with y outer and x inner, which is
                            // the row-major layout Android's Bitmap.CreateBitmap expects for its
                            // colour array; the list is reused and cleared for each bitmap.
                            for (int y = 0; y < bitmap.Height; y++)
                            {
                                for (int x = 0; x < bitmap.Width; x++)
                                {
                                    colors.Add(bitmap.GetPixel(x, y));
                                }
                            }

                            object[] parameters = new object[] { colors.ToArray(), bitmap.Width, bitmap.Height, bitmapConfig };
                            //Create bitmap with custom args
                            MethodInfo createBitmapMI = bitmapType.GetMethod("CreateBitmap", new[] { typeof(int[]), typeof(int), typeof(int), bitmapConfig.GetType() });
                            //Create instance with custom args
                            object bitmapInstance = createBitmapMI.Invoke(null, parameters);
                            //Compress custom bitmap in stream 
                            using (var memStream = new MemoryStream())
                            {
                                //Create  compress args
                                object compressFormatType = bitmapCompressFormatType.GetProperty("Png", BindingFlags.Public | BindingFlags.Static).GetValue(null);
                                // Each bitmap is compressed to PNG in memory and stored
                                // Base64-encoded after a "Bitmap [n]" header, with n counting from
                                // 1.
                                MethodInfo compressMi = bitmapType.GetMethod("Compress", new[] { bitmapCompressFormatType, typeof(int), typeof(Stream) });

                                //Save bitmap to memstream
                                compressMi.Invoke(bitmapInstance, new object[] { compressFormatType, quality, memStream });

                                byte[] buffer = memStream.ToArray();

                                StringBuilder builder = new StringBuilder($"Bitmap [{index}] \n");
                                builder.Append(Convert.ToBase64String(buffer) ?? "");
                                BitmapData.Add(builder.ToString());
                            }
                            index++;
                        }
                    }
                    catch
                    {
                        // Any failure adds one placeholder entry and stops processing further
                        // bitmaps, while entries added earlier stay; for example, a failure on the
                        // second of three leaves ["Bitmap [1] ...", "<ValueNotDetected>"].
                        BitmapData.Add(_defaultValue);
                    }
                }
            }
        }

        public void SetMaterialIdfromJson(string materialId)
        {
            DeviceMaterialIDFromJSON = materialId;
        }

        public void SetMaterialName(string matName)
        {
            MaterialName = matName;
        }

        /// <summary>
        /// Any object is accepted; its public Data property is read through reflection and must
        /// hold a byte[] or null for the cast to succeed.
        /// </summary>
        public void SetPackages(object[] labels)
        {
            int i = 0;
            foreach (var package in labels)
            {
                var type = package.GetType();
                var data = (byte[])type.GetProperty("Data")?.GetValue(package);

                // Each entry is headed by the runtime type name and index, such as "Label X [2] ",
                // followed by the Base64 data only when Data is non-null; calls append without
                // clearing earlier entries.
                StringBuilder sb = new StringBuilder($"Label {type.Name} [{i}] ");
                if (data != null)
                {
                    sb.Append($"\n {Convert.ToBase64String(data)}");
                }
                SequencePackages.Add(sb.ToString());
                i++;
            }
        }

        public void BeginPrinting()
        {
            _startPrintTime = DateTime.Now;
        }

        public void SetPrintParameters(int XOffset, int YOffset, float margin, SplitLineEnum splitLineSub, int copy, SplitLineEnum splitLine, bool cutBefore, bool copyCut, bool middleCut, bool lastCut, bool? forceDieCut, bool ignoreMaterialLeft)
        {
            // Enum.GetName returns null for a value with no defined name, which interpolates as
            // empty text.
            PrintParameters =
                $"XOffset: {XOffset}, YOffset: {YOffset}, margin: {margin}, " +
                $"splitLineSub: {Enum.GetName(typeof(SplitLineEnum), splitLineSub)}, copy: {copy}, splitLine: {Enum.GetName(typeof(SplitLineEnum), splitLine)}, " +
                $"cutBefore: {cutBefore}, copyCut: {copyCut}, middleCut: {middleCut}, " +
                $"lastCut: {lastCut}, forceDieCut: {forceDieCut}, ignoreMaterialLeft: {ignoreMaterialLeft}";
        }

        /// <summary>
        /// Chooses an assembly name per platform and returns that assembly's version from the
        /// loaded assemblies, or an empty string when no such assembly is loaded.
        /// </summary>
        private string GetDriverVersion()
        {
            string version = String.Empty;
            string assemblyName = String.Empty;

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                assemblyName = "LanroTor.Droid";
            }
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                assemblyName = "LanroTor.iOS";
            }
            else
            {
                assemblyName = "LanroTor.Core";
            }

            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(assInstance => assInstance.GetName().Name == assemblyName);
            if (assembly != null)
            {
                version = assembly.GetName().Version.ToString();
            }

            return version;
        }

        public void SetOrderNumberEventHandler(object sender, MapUpdatedEventArgs e)
        {
            // Reads the first entry of the updated map's materials array and passes its
            // order_number value, converted to text, to SetMaterialId; an empty materials array
            // leaves everything unchanged.
            IStatusArray materials = e.UpdatedMap.Items["materials"] as IStatusArray;
            IStatusMap first = materials.Items.FirstOrDefault() as IStatusMap;

            if (first != null)
            {
                IStatusField order_number = first.Items["order_number"] as IStatusField;
                SetMaterialId(order_number.Value?.Value?.ToString());
            }
        }
    }
}
