// Stands in for remote Bluetooth devices: the base classes that LE and classic device stand-ins derive from.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Bluetooth;
using Java.Util;

namespace AndroidHost.Radio
{
    public abstract class SimulatedDevice
    {
        protected SimulatedDevice(string address, string name, BluetoothDeviceType deviceType, int deviceClass)
        {
            Address = address;
            Name = name;
            DeviceType = deviceType;
            DeviceClass = deviceClass;
        }

        public string Address { get; }

        public string Name { get; set; }

        public BluetoothDeviceType DeviceType { get; }

        public int DeviceClass { get; }
    }

    /// <summary>
    /// An LE peripheral: advertises, offers GATT services, takes writes and sends notifications.
    /// </summary>
    public abstract class SimulatedBleDevice : SimulatedDevice
    {
        private readonly List<GattLink> links = new List<GattLink>();

        protected SimulatedBleDevice(string address, string name) : base(address, name, BluetoothDeviceType.Le, 0)
        {
        }

        public bool Advertising { get; set; } = true;

        public virtual bool Connectable { get; set; } = true;

        public int Rssi { get; set; } = -60;

        public int MaxMtu { get; set; } = 247;

        public IReadOnlyList<GattLink> Links
        {
            get
            {
                lock (links)
                {
                    return links.ToList();
                }
            }
        }

        public abstract IList<BluetoothGattService> Services { get; }

        /// <summary>
        /// The advertisement as sent over the air (AD structures).
        /// </summary>
        public abstract byte[] GetAdvertisement();

        /// <summary>
        /// Runs on the link's own queue, one write after the other.
        /// </summary>
        protected internal abstract void OnWrite(GattLink link, UUID characteristic, byte[] value);

        protected internal virtual void OnConnected(GattLink link)
        {
        }

        protected internal virtual void OnDisconnected(GattLink link)
        {
        }

        /// <summary>
        /// Builds AD structures: flags, the complete local name, then manufacturer data if any.
        /// </summary>
        protected byte[] BuildAdvertisement(byte[] manufacturerData)
        {
            var ad = new List<byte> { 2, 0x01, 0x06 };
            var name = Encoding.UTF8.GetBytes(Name ?? "");
            ad.Add((byte)(name.Length + 1));
            ad.Add(0x09);
            ad.AddRange(name);
            if (manufacturerData != null)
            {
                ad.Add((byte)(manufacturerData.Length + 1));
                ad.Add(0xFF);
                ad.AddRange(manufacturerData);
            }
            return ad.ToArray();
        }

        internal void Attach(GattLink link)
        {
            lock (links)
            {
                links.Add(link);
            }
        }

        internal void Detach(GattLink link)
        {
            lock (links)
            {
                links.Remove(link);
            }
        }

        /// <summary>
        /// Ends every link from the device's side.
        /// </summary>
        public void DropLinks(GattStatus status = (GattStatus)19)
        {
            foreach (var link in Links)
            {
                link.Drop(status);
            }
        }
    }

    /// <summary>
    /// A classic device: listed among the bonded devices while Bonded, takes RFCOMM links.
    /// </summary>
    public abstract class SimulatedClassicDevice : SimulatedDevice
    {
        private readonly List<RfcommLink> links = new List<RfcommLink>();

        protected SimulatedClassicDevice(string address, string name, int deviceClass)
            : base(address, name, BluetoothDeviceType.Classic, deviceClass)
        {
        }

        public bool Bonded { get; set; } = true;

        public bool InRange { get; set; } = true;

        /// <summary>
        /// Called when the host connects; the device reads link.DeviceInput, on a thread of its own.
        /// </summary>
        protected internal abstract void OnRfcommConnected(RfcommLink link, UUID serviceUuid);

        internal void Accept(RfcommLink link, UUID serviceUuid)
        {
            lock (links)
            {
                links.Add(link);
            }
            OnRfcommConnected(link, serviceUuid);
        }

        public void CloseLinks()
        {
            List<RfcommLink> open;
            lock (links)
            {
                open = links.ToList();
                links.Clear();
            }
            open.ForEach(l => l.Close());
        }
    }
}
