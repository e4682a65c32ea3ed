using Android.Bluetooth;
using Android.Content;
using Connectivity.Droid.Discovery;
using Valrenia.POVX.Discovery;
using MvvmCross;
using ThermomarkOld.Droid.Discovery.BluetoothClassic;
using Application = Android.App.Application;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;

namespace Valrenia.POVX.Discovery.Droid
{
    public class DroidDiscoveryManager : DiscoveryManager, ICommonDiscoveryManager
    {
        /// <summary>
        /// How often the running timer looks again at the bonded devices.
        /// </summary>
        private const int SysTimerPeriodMs = 5000;

        private System.Threading.Timer sysTimer;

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

        /// <summary>
        /// The passive Bluetooth classic discovery reads the bonded devices once per start, so
        /// while an activity is resumed the timer starts it again and printers bonded meanwhile
        /// are found.
        /// </summary>
        public void StartSysTimer()
        {
            sysTimer?.Dispose();
            sysTimer = BtDiscoveryMethod == null
                ? null
                : new System.Threading.Timer(_ => BtDiscoveryMethod.Start(), null, SysTimerPeriodMs, SysTimerPeriodMs);
        }

        public void StopSysTimer()
        {
            sysTimer?.Dispose();
            sysTimer = null;
        }
    }
}
