/*
 * Immutable result for one discovered Bluetooth Classic device, carrying its address, its name and
 * the adapter used to reach it, which may be null.
 */
using Android.Bluetooth;
using Valrenia.POVX.Discovery;

namespace ThermomarkOld.Droid.Discovery.BluetoothClassic
{
    public class BtResult : IDiscoveryResult
    {
        private readonly BluetoothAdapter _adapter;

        public string Address { get; }
        public string Name { get; }

        public BluetoothAdapter Adapter => _adapter;

        public BtResult(BluetoothAdapter adapter, string address, string name)
        {
            Address = address;
            Name = name;
            _adapter = adapter;
        }
    }
}
