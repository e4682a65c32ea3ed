// Stands in for Android.Bluetooth.BluetoothManager and BluetoothAdapter of Mono.Android, over the simulated radio.
using System.Collections.Generic;
using System.Linq;
using Android.Bluetooth.LE;
using AndroidHost.Radio;

namespace Android.Bluetooth
{
    public partial class BluetoothManager : Java.Lang.Object
    {
        public BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;
    }

    public sealed partial class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
        public const string ExtraState = "android.bluetooth.adapter.extra.STATE";

        private readonly BluetoothLeScanner leScanner = new BluetoothLeScanner();

        private BluetoothAdapter()
        {
        }

        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        public bool IsEnabled => SimulatedRadio.IsEnabled;

        public State State => SimulatedRadio.IsEnabled ? State.On : State.Off;

        /// <summary>
        /// Null while the radio is off, as on Android.
        /// </summary>
        public BluetoothLeScanner BluetoothLeScanner => SimulatedRadio.IsEnabled ? leScanner : null;

        public ICollection<BluetoothDevice> BondedDevices
        {
            get
            {
                if (!SimulatedRadio.IsEnabled)
                {
                    return null;
                }
                return SimulatedRadio.Devices.OfType<SimulatedClassicDevice>()
                    .Where(d => d.Bonded)
                    .Select(d => new BluetoothDevice(d.Address))
                    .ToList();
            }
        }

        /// <summary>
        /// Any well-formed address gives a device object, whether or not anything answers there.
        /// </summary>
        public BluetoothDevice GetRemoteDevice(string address)
        {
            return new BluetoothDevice(address.ToUpperInvariant());
        }
    }
}
