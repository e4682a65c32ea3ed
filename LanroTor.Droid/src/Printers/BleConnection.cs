/*
 * Holds a GATT connection with its write and notify characteristics. It is built through Builder,
 * whose public fields are filled in before Build, and it sends byte arrays to the write
 * characteristic without waiting for a response.
 */
using Android.Bluetooth;
using Valrenia.POVX.Logs;

namespace LanroTor.Droid.Printers
{
    public class BleConnection
    {
        public class Builder
        {
            public BluetoothGatt gatt;
            public BluetoothGattCharacteristic write;
            public BluetoothGattCharacteristic notify;

            public Builder(BluetoothGatt gatt)
            {
                this.gatt = gatt;
            }

            public BleConnection Build()
            {
                PLog.VTM("");
                return new BleConnection(gatt, write, notify);
            }
        }
        public BleConnection(BluetoothGatt gatt, BluetoothGattCharacteristic write,
           BluetoothGattCharacteristic notify)
        {
            Gatt = gatt;
            Write = write;
            Notify = notify;
        }

        public bool WriteValue(byte[] value)
        {
            Write.WriteType = GattWriteType.NoResponse;
            // If storing the value fails, no write is issued. True only means the write was
            // queued.
            return Write.SetValue(value) && Gatt.WriteCharacteristic(Write);
        }

        public void Close()
        {
            PLog.VTM("");
            // Disconnects before releasing the GATT client.
            Gatt.Disconnect();
            Gatt.Close();
        }

        public BluetoothGatt Gatt { get; }
        BluetoothGattCharacteristic Write { get; }
        BluetoothGattCharacteristic Notify { get; }
    }
}
