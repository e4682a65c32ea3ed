// Stands in for the air between the phone and an LE device: one GATT connection as the device sees it.
using System.Collections.Generic;
using Android.Bluetooth;
using Java.Util;

namespace AndroidHost.Radio
{
    public sealed class GattLink
    {
        private readonly BluetoothGatt gatt;
        private readonly SerialQueue deviceQueue = new SerialQueue();
        private readonly HashSet<UUID> subscribed = new HashSet<UUID>();
        private volatile bool open;

        internal GattLink(SimulatedBleDevice device, BluetoothGatt gatt)
        {
            Device = device;
            this.gatt = gatt;
        }

        public SimulatedBleDevice Device { get; }

        /// <summary>
        /// The ATT MTU; a notification carries at most Mtu - 3 bytes.
        /// </summary>
        public int Mtu { get; internal set; } = 23;

        public bool IsSubscribed(UUID characteristic)
        {
            lock (subscribed)
            {
                return subscribed.Contains(characteristic);
            }
        }

        /// <summary>
        /// Sends a notification; it reaches the phone only when the client enabled it.
        /// A value longer than the payload goes out in several notifications.
        /// </summary>
        public void Notify(UUID characteristic, byte[] value)
        {
            if (!open || !IsSubscribed(characteristic))
            {
                return;
            }
            int payload = Mtu - 3;
            int offset = 0;
            do
            {
                int length = System.Math.Min(payload, value.Length - offset);
                var part = new byte[length];
                System.Array.Copy(value, offset, part, 0, length);
                gatt.OnNotification(this, characteristic, part);
                offset += length;
            }
            while (offset < value.Length);
        }

        /// <summary>
        /// The device ends the connection.
        /// </summary>
        public void Drop(GattStatus status = (GattStatus)19)
        {
            if (!open)
            {
                return;
            }
            Close();
            gatt.OnLinkLost(this, status);
        }

        internal void Open()
        {
            open = true;
            Device.Attach(this);
            deviceQueue.Post(() => Device.OnConnected(this));
        }

        internal void Close()
        {
            if (!open)
            {
                return;
            }
            open = false;
            Device.Detach(this);
            deviceQueue.Post(() => Device.OnDisconnected(this));
        }

        internal void SetSubscribed(UUID characteristic, bool on)
        {
            deviceQueue.Post(() =>
            {
                lock (subscribed)
                {
                    if (on)
                    {
                        subscribed.Add(characteristic);
                    }
                    else
                    {
                        subscribed.Remove(characteristic);
                    }
                }
            });
        }

        internal void Write(UUID characteristic, byte[] value)
        {
            deviceQueue.Post(() =>
            {
                if (open)
                {
                    Device.OnWrite(this, characteristic, value);
                }
            });
        }
    }
}
