// Stands in for a bonded Thermomark printer on the Bluetooth classic radio: takes print files over RFCOMM.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost.Radio;
using Java.Util;

namespace ThermomarkDevice
{
    /// <summary>
    /// Each RFCOMM connection carries one print file: everything written until the phone closes
    /// the link is kept as one received file.
    /// </summary>
    public class ThermomarkPrinterDevice : SimulatedClassicDevice
    {
        // Bluetooth class of device: imaging, printer
        public const int PrinterDeviceClass = 0x680;

        private readonly List<byte[]> receivedFiles = new List<byte[]>();

        public ThermomarkPrinterDevice(string address, string name, int deviceClass = PrinterDeviceClass)
            : base(address, name, deviceClass)
        {
        }

        public event EventHandler<byte[]> PrintFileReceived;

        public IReadOnlyList<byte[]> ReceivedFiles
        {
            get
            {
                lock (receivedFiles)
                {
                    return receivedFiles.ToList();
                }
            }
        }

        protected override void OnRfcommConnected(RfcommLink link, UUID serviceUuid)
        {
            Task.Run(() =>
            {
                using var file = new MemoryStream();
                link.DeviceInput.CopyTo(file);
                if (file.Length == 0)
                {
                    return;
                }
                var data = file.ToArray();
                lock (receivedFiles)
                {
                    receivedFiles.Add(data);
                }
                PrintFileReceived?.Invoke(this, data);
            });
        }
    }
}
