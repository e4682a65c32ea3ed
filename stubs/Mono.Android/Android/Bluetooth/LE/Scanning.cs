// Stands in for Android.Bluetooth.LE (BluetoothLeScanner, ScanCallback, ScanResult, ScanRecord) of Mono.Android, over the simulated radio.
using System.Collections.Generic;
using System.Text;
using AndroidHost.Radio;

namespace Android.Bluetooth.LE
{
    public enum ScanCallbackType
    {
        AllMatches = 1
    }

    public enum ScanFailure
    {
        AlreadyStarted = 1
    }

    public sealed partial class BluetoothLeScanner : Java.Lang.Object
    {
        internal BluetoothLeScanner()
        {
        }

        /// <summary>
        /// Starting again with a callback that is already scanning reports AlreadyStarted.
        /// </summary>
        public void StartScan(ScanCallback callback)
        {
            SimulatedRadio.StartScan(callback);
        }

        public void StopScan(ScanCallback callback)
        {
            SimulatedRadio.StopScan(callback);
        }
    }

    public abstract partial class ScanCallback : Java.Lang.Object
    {
        public virtual void OnScanResult(ScanCallbackType callbackType, ScanResult result)
        {
        }

        public virtual void OnBatchScanResults(IList<ScanResult> results)
        {
        }

        public virtual void OnScanFailed(ScanFailure errorCode)
        {
        }
    }

    public sealed partial class ScanResult : Java.Lang.Object
    {
        internal ScanResult(BluetoothDevice device, ScanRecord scanRecord, int rssi, bool isConnectable)
        {
            Device = device;
            ScanRecord = scanRecord;
            Rssi = rssi;
            IsConnectable = isConnectable;
        }

        public BluetoothDevice Device { get; }

        public ScanRecord ScanRecord { get; }

        public int Rssi { get; }

        public bool IsConnectable { get; }

        public override string ToString()
        {
            return $"ScanResult{{device={Device}, scanRecord={ScanRecord}, rssi={Rssi}, connectable={IsConnectable}}}";
        }
    }

    /// <summary>
    /// The raw advertisement; the name is read from its local-name structure as Android does.
    /// </summary>
    public sealed partial class ScanRecord : Java.Lang.Object
    {
        private readonly byte[] bytes;

        internal ScanRecord(byte[] bytes)
        {
            this.bytes = bytes;
            int i = 0;
            while (i < bytes.Length && bytes[i] != 0)
            {
                int length = bytes[i];
                if (i + length >= bytes.Length)
                {
                    // Android drops every parsed field when a structure runs past the end; here a
                    // name read before the cut stays.
                    break;
                }
                byte type = bytes[i + 1];
                // Android keeps whichever local-name structure comes last; here a complete name
                // (0x09) wins over a short one (0x08) in either order.
                if (type == 0x09 || (type == 0x08 && DeviceName == null))
                {
                    DeviceName = Encoding.UTF8.GetString(bytes, i + 2, length - 1);
                }
                i += length + 1;
            }
        }

        public string DeviceName { get; }

        public byte[] GetBytes()
        {
            return bytes;
        }

        public override string ToString()
        {
            return $"ScanRecord [mDeviceName={DeviceName}, bytes={bytes.Length}]";
        }
    }
}
