// Stands in for Android.Bluetooth.BluetoothGatt of Mono.Android: a GATT client link to a device on the simulated radio.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost.Radio;
using Java.Util;

namespace Android.Bluetooth
{
    public sealed partial class BluetoothGatt : Java.Lang.Object
    {
        private static readonly UUID ClientConfigurationUuid = UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");

        private readonly BluetoothGattCallback callback;
        /// <summary>
        /// Client events come one after the other, as on Android's binder thread.
        /// </summary>
        private readonly SerialQueue events = new SerialQueue();
        private readonly object sync = new object();
        private readonly HashSet<UUID> notifying = new HashSet<UUID>();
        private List<BluetoothGattService> services = new List<BluetoothGattService>();
        private GattLink link;
        private bool connecting;
        private volatile bool closed;

        internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback)
        {
            Device = device;
            this.callback = callback;
        }

        public BluetoothDevice Device { get; }

        public IList<BluetoothGattService> Services
        {
            get
            {
                lock (sync)
                {
                    return services.ToList();
                }
            }
        }

        /// <summary>
        /// Reaches the device if it is in range and connectable; otherwise reports a failed
        /// connection (status 133) after the radio's connect timeout.
        /// </summary>
        public bool Connect()
        {
            lock (sync)
            {
                if (closed || link != null || connecting)
                {
                    return !closed;
                }
                connecting = true;
            }

            Task.Run(async () =>
            {
                var device = SimulatedRadio.FindConnectable(Device.Address);
                await Task.Delay(device != null ? SimulatedRadio.ConnectDelayMs : SimulatedRadio.ConnectTimeoutMs);
                device = SimulatedRadio.FindConnectable(Device.Address);
                GattLink newLink = null;
                lock (sync)
                {
                    connecting = false;
                    if (closed)
                    {
                        return;
                    }
                    if (device != null)
                    {
                        newLink = new GattLink(device, this);
                        link = newLink;
                        notifying.Clear();
                    }
                }

                if (newLink != null)
                {
                    newLink.Open();
                    Post(() => callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Connected));
                }
                else
                {
                    Post(() => callback.OnConnectionStateChange(this, (GattStatus)133, ProfileState.Disconnected));
                }
            });
            return true;
        }

        /// <summary>
        /// In this stub, a Disconnect while a Connect is still pending does not stop the attempt:
        /// the link still opens and reports Connected later. Android's disconnect cancels the
        /// pending attempt.
        /// </summary>
        public void Disconnect()
        {
            GattLink old;
            lock (sync)
            {
                old = link;
                link = null;
            }
            if (old != null)
            {
                old.Close();
                Post(() => callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected));
            }
        }

        /// <summary>
        /// After Close no more events reach the callback.
        /// </summary>
        public void Close()
        {
            closed = true;
            Disconnect();
        }

        public bool DiscoverServices()
        {
            var current = CurrentLink();
            if (current == null)
            {
                return false;
            }

            Post(() =>
            {
                var discovered = current.Device.Services.Select(s => s.Copy()).ToList();
                lock (sync)
                {
                    services = discovered;
                }
                callback.OnServicesDiscovered(this, GattStatus.Success);
            });
            return true;
        }

        public BluetoothGattService GetService(UUID uuid)
        {
            lock (sync)
            {
                return services.FirstOrDefault(s => s.Uuid.Equals(uuid));
            }
        }

        public bool RequestMtu(int mtu)
        {
            var current = CurrentLink();
            if (current == null)
            {
                return false;
            }

            int negotiated = System.Math.Max(23, System.Math.Min(mtu, current.Device.MaxMtu));
            current.Mtu = negotiated;
            Post(() => callback.OnMtuChanged(this, negotiated, GattStatus.Success));
            return true;
        }

        /// <summary>
        /// Enables delivery on this side only; the device sends once its configuration
        /// descriptor is written too.
        /// </summary>
        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
        {
            if (characteristic == null)
            {
                return false;
            }
            lock (sync)
            {
                if (enable)
                {
                    notifying.Add(characteristic.Uuid);
                }
                else
                {
                    notifying.Remove(characteristic.Uuid);
                }
            }
            return true;
        }

        public bool WriteDescriptor(BluetoothGattDescriptor descriptor)
        {
            var current = CurrentLink();
            if (current == null || descriptor?.Characteristic == null)
            {
                return false;
            }

            var characteristicUuid = descriptor.Characteristic.Uuid;
            var value = descriptor.GetValue()?.ToArray() ?? new byte[0];
            if (descriptor.Uuid.Equals(ClientConfigurationUuid))
            {
                current.SetSubscribed(characteristicUuid, value.Length > 0 && (value[0] & 0x03) != 0);
            }
            // Android reports each descriptor write through OnDescriptorWrite. This stub sends no
            // event for it, so a caller waiting on that callback never hears back.
            return true;
        }

        /// <summary>
        /// The device gets the value as it was at the call, cut to the link's payload size.
        /// </summary>
        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            // Android refuses a new read or write while an earlier one is pending and returns
            // false. This stub has no busy check, so writes can be issued back to back.
            var current = CurrentLink();
            var value = characteristic?.GetValue();
            if (current == null || value == null)
            {
                return false;
            }

            // Android sends a longer value with WriteType Default as a long, queued write. This
            // stub cuts every value to the MTU minus 3 bytes, whatever WriteType says: at the
            // default MTU of 23, that is 20 bytes.
            var sent = value.Take(current.Mtu - 3).ToArray();
            current.Write(characteristic.Uuid, sent);
            Post(() => callback.OnCharacteristicWrite(this, characteristic, GattStatus.Success));
            return true;
        }

        internal void OnNotification(GattLink from, UUID characteristicUuid, byte[] value)
        {
            BluetoothGattCharacteristic characteristic;
            lock (sync)
            {
                if (link != from || !notifying.Contains(characteristicUuid))
                {
                    return;
                }
                characteristic = services.SelectMany(s => s.Characteristics).FirstOrDefault(c => c.Uuid.Equals(characteristicUuid));
            }
            if (characteristic != null)
            {
                Post(() =>
                {
                    characteristic.SetValue(value);
                    callback.OnCharacteristicChanged(this, characteristic);
                });
            }
        }

        /// <summary>
        /// The device or the radio ended the link.
        /// </summary>
        internal void OnLinkLost(GattLink lost, GattStatus status)
        {
            lock (sync)
            {
                if (link != lost)
                {
                    return;
                }
                link = null;
            }
            Post(() => callback.OnConnectionStateChange(this, status, ProfileState.Disconnected));
        }

        private GattLink CurrentLink()
        {
            lock (sync)
            {
                return link;
            }
        }

        private void Post(System.Action action)
        {
            events.Post(() =>
            {
                if (!closed)
                {
                    action();
                }
            });
        }
    }
}
