// Stands in for Android.Bluetooth.BluetoothDevice and BluetoothClass of Mono.Android, over the simulated radio.
using Android.Content;
using AndroidHost.Radio;

namespace Android.Bluetooth
{
    public sealed partial class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(string address)
        {
            Address = address;
        }

        public string Address { get; }

        /// <summary>
        /// The name the radio has seen for this address; null for a device never seen.
        /// </summary>
        public string Name => SimulatedRadio.Find(Address)?.Name;

        public BluetoothDeviceType Type => SimulatedRadio.Find(Address)?.DeviceType ?? BluetoothDeviceType.Unknown;

        public BluetoothClass BluetoothClass
        {
            get
            {
                var device = SimulatedRadio.Find(Address);
                return device == null ? null : new BluetoothClass(device.DeviceClass);
            }
        }

        /// <summary>
        /// Context, autoConnect and transport are ignored, and the link is tried once. On Android,
        /// autoConnect true keeps waiting for the device to come into range.
        /// </summary>
        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback, BluetoothTransports transport)
        {
            var gatt = new BluetoothGatt(this, callback);
            gatt.Connect();
            return gatt;
        }

        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid)
        {
            return new BluetoothSocket(this, uuid);
        }

        public override bool Equals(object obj)
        {
            return obj is BluetoothDevice other && other.Address == Address;
        }

        public override int GetHashCode()
        {
            return Address.GetHashCode();
        }

        public override string ToString()
        {
            return Address;
        }
    }

    public sealed partial class BluetoothClass : Java.Lang.Object
    {
        private readonly int deviceClass;

        internal BluetoothClass(int deviceClass)
        {
            this.deviceClass = deviceClass;
        }

        public DeviceClass DeviceClass => (DeviceClass)deviceClass;

        public override string ToString()
        {
            return deviceClass.ToString("x");
        }
    }
}
