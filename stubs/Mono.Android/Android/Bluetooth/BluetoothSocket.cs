// Stands in for Android.Bluetooth.BluetoothSocket of Mono.Android: an RFCOMM stream to a classic device on the simulated radio.
using System.IO;
using AndroidHost.Radio;
using Java.Util;

namespace Android.Bluetooth
{
    public sealed partial class BluetoothSocket : Java.Lang.Object
    {
        private readonly UUID serviceUuid;
        private RfcommLink link;

        internal BluetoothSocket(BluetoothDevice device, UUID serviceUuid)
        {
            RemoteDevice = device;
            this.serviceUuid = serviceUuid;
        }

        public BluetoothDevice RemoteDevice { get; }

        /// <summary>
        /// Writes to the device.
        /// </summary>
        public Stream OutputStream => link?.HostOutput;

        /// <summary>
        /// Throws an IOException when no bonded device answers at the address.
        /// </summary>
        public void Connect()
        {
            link = SimulatedRadio.ConnectRfcomm(RemoteDevice.Address, serviceUuid);
        }

        public void Close()
        {
            link?.Close();
        }
    }
}
