// Stands in for Android.Bluetooth.BluetoothGattService, BluetoothGattCharacteristic and BluetoothGattDescriptor of Mono.Android.
using System.Collections.Generic;
using System.Linq;
using Java.Util;

namespace Android.Bluetooth
{
    public partial class BluetoothGattService : Java.Lang.Object
    {
        public BluetoothGattService(UUID uuid, GattServiceType serviceType)
        {
            Uuid = uuid;
            Type = serviceType;
        }

        public UUID Uuid { get; }

        public GattServiceType Type { get; }

        public IList<BluetoothGattService> IncludedServices { get; } = new List<BluetoothGattService>();

        public IList<BluetoothGattCharacteristic> Characteristics { get; } = new List<BluetoothGattCharacteristic>();

        public bool AddCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            characteristic.Service = this;
            Characteristics.Add(characteristic);
            return true;
        }

        public BluetoothGattCharacteristic GetCharacteristic(UUID uuid)
        {
            return Characteristics.FirstOrDefault(c => c.Uuid.Equals(uuid));
        }

        /// <summary>
        /// The client side gets its own objects for what a device declares.
        /// </summary>
        internal BluetoothGattService Copy()
        {
            var copy = new BluetoothGattService(Uuid, Type);
            foreach (var included in IncludedServices)
            {
                copy.IncludedServices.Add(included.Copy());
            }
            foreach (var characteristic in Characteristics)
            {
                var c = new BluetoothGattCharacteristic(characteristic.Uuid, characteristic.Properties, characteristic.Permissions);
                foreach (var descriptor in characteristic.Descriptors)
                {
                    c.AddDescriptor(new BluetoothGattDescriptor(descriptor.Uuid, descriptor.Permissions));
                }
                copy.AddCharacteristic(c);
            }
            return copy;
        }
    }

    public partial class BluetoothGattCharacteristic : Java.Lang.Object
    {
        private volatile byte[] value;

        public BluetoothGattCharacteristic(UUID uuid, GattProperty properties, GattPermission permissions)
        {
            Uuid = uuid;
            Properties = properties;
            Permissions = permissions;
            WriteType = (properties & GattProperty.WriteNoResponse) != 0 ? GattWriteType.NoResponse : GattWriteType.Default;
        }

        public UUID Uuid { get; }

        public GattProperty Properties { get; }

        public GattPermission Permissions { get; }

        public GattWriteType WriteType { get; set; }

        public BluetoothGattService Service { get; internal set; }

        public IList<BluetoothGattDescriptor> Descriptors { get; } = new List<BluetoothGattDescriptor>();

        public bool AddDescriptor(BluetoothGattDescriptor descriptor)
        {
            descriptor.Characteristic = this;
            Descriptors.Add(descriptor);
            return true;
        }

        public BluetoothGattDescriptor GetDescriptor(UUID uuid)
        {
            return Descriptors.FirstOrDefault(d => d.Uuid.Equals(uuid));
        }

        public bool SetValue(byte[] value)
        {
            this.value = value;
            return true;
        }

        public byte[] GetValue()
        {
            return value;
        }
    }

    public partial class BluetoothGattDescriptor : Java.Lang.Object
    {
        private volatile byte[] value;

        public BluetoothGattDescriptor(UUID uuid, GattPermission permissions)
        {
            Uuid = uuid;
            Permissions = permissions;
        }

        public static IList<byte> EnableNotificationValue { get; } = new byte[] { 0x01, 0x00 };

        public UUID Uuid { get; }

        public GattPermission Permissions { get; }

        public BluetoothGattCharacteristic Characteristic { get; internal set; }

        public bool SetValue(byte[] value)
        {
            this.value = value;
            return true;
        }

        public byte[] GetValue()
        {
            return value;
        }
    }
}
