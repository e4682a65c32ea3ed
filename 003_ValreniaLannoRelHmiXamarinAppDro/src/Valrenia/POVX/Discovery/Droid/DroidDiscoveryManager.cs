using Android.Bluetooth;
using Android.Content;
using Connectivity.Droid.Discovery;
using Connectivity.Plugin.Discovery;
using Valrenia.POVX.Common;
using Valrenia.POVX.Common.Interfaces;
using Valrenia.POVX.Discovery;
using MvvmCross;
using ThermomarkOld.Droid.Discovery.BluetoothClassic;
using Application = Android.App.Application;

namespace Valrenia.POVX.Discovery.Droid
{
    public class DroidDiscoveryManager : DiscoveryManager
    {
        public BleDiscovery BleDiscoveryMethod { get; }
        public BleServicesStep BleServicesStep { get; }
        public BtClassicPassiveDiscovery BtDiscoveryMethod { get; }

        /// <summary>
        /// Bluetooth methods and the services step are registered only when the device has an
        /// adapter, so their properties stay null otherwise. The dummy channel is always added,
        /// keeping discovery usable without Bluetooth.
        /// </summary>
        public DroidDiscoveryManager(Context context)
        {
            var bluetoothManager =
                (BluetoothManager) context.GetSystemService(Context.BluetoothService);
            // The BLE service gets the manager before the adapter is checked, so it is initialised
            // even on devices with no adapter.
            BleService.InitService(bluetoothManager);
            var bluetoothAdapter = bluetoothManager.Adapter;
            if (bluetoothAdapter != null)
            {
                BleDiscoveryMethod = new BleDiscovery(this);
                AddDiscoveryMethod(BleDiscoveryMethod);
                // The services step is created after BLE discovery is added and is later handed to
                // a BLE driver, so both must exist together.
                BleServicesStep = new BleServicesStep(this, context);
                AddDiscoveryStep(BleServicesStep);
                BtDiscoveryMethod = new BtClassicPassiveDiscovery(this, bluetoothManager);
                AddDiscoveryMethod(BtDiscoveryMethod);
            }
            AddDiscoveryMethod(new DummyDiscovery(this, Application.SynchronizationContext));
        }
    }
}
