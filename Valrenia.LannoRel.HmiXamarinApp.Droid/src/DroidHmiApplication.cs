/*
 * Exposes Android Bluetooth, location and printer services to shared code through IHMIApplication.
 * The constructor wires a discovery manager to a printer manager, restores saved printers and
 * hands the discovery manager to a driver manager. It also registers an application-wide receiver
 * that passes each Bluetooth adapter state through OnBluetoothStateChange to the callback held in
 * BluetoothStatusChange. The status checks read the system adapter and location manager directly,
 * while the enable methods only open the matching system settings screen.
 */
using System;
using Android.Bluetooth;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Provider;
using Valrenia.POVX.Discovery;
using Valrenia.POVX.Discovery.Droid;
using Valrenia.POVX.Drivers.Droid;
using Valrenia.POVX.Event;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Droid.BroadcastReceivers;
using MvvmCross;
using MvvmCross.Platforms.Android;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid
{
    public class DroidHmiApplication : IHMIApplication
    {
        BluetoothBroadcastReceiver broadcastReceiver;
        public System.Action<bool> bluetoothStatusChange;
        public DiscoveryManager DiscoveryManager { get; }

        public LocationManager LocationService {get;}

        public PrinterManager PrinterManager { get; }
        public DriverManager DriverManager { get; }

        /// <summary>
        /// Callers subscribe by assigning a callback, which the constructor's receiver then reaches
        /// on each adapter state change. Each assignment also registers broadcastReceiver with the
        /// current top activity, when one exists, before the value is stored.
        /// </summary>
        public System.Action<bool> BluetoothStatusChange
        {
            get => bluetoothStatusChange;
            set
            {
                TopActivity?.RegisterReceiver(broadcastReceiver, new IntentFilter("android.bluetooth.adapter.action.STATE_CHANGED"));
                bluetoothStatusChange = value;
            }
        }

        /// <summary>
        /// Resolved from the MvvmCross container on every read, so it follows whichever activity is
        /// on top at that moment and may be null when there is none.
        /// </summary>
        public Android.App.Activity TopActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        public DroidHmiApplication()
        {
            PrinterManager = new PrinterManager();

            var oDiscoveryManager = new DroidDiscoveryManager(Android.App.Application.Context);
            // Subscribed before saved printers are restored and before the driver manager receives
            // this discovery manager, so printers it reports afterwards are passed on to
            // PrinterManager.
            oDiscoveryManager.DiscoveryPrinter += (sender, e) => {
                PrinterManager.OnPrinterDiscovered(e.Printer);
            };

            PrinterManager.RestorePrintersFromStorage(false);

            DriverManager = new DriverManager(oDiscoveryManager);
            DiscoveryManager = oDiscoveryManager;

            LocationService = (LocationManager) Android.App.Application.Context.GetSystemService(Context.LocationService);
            var bluetoothReceiver = new BluetoothBroadcastReceiver(OnBluetoothStateChange);
            // Registered with the application context so that it outlives any single activity.
            Android.App.Application.Context.RegisterReceiver(bluetoothReceiver, new IntentFilter("android.bluetooth.adapter.action.STATE_CHANGED"));
        }

        public System.Threading.Tasks.Task<bool> IsBluetoothEnabled()
        {
            var bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            // A device with no Bluetooth adapter gives null and so false. TurningOn counts as
            // enabled, so a check made just after the user switches Bluetooth on already returns
            // true. The result is computed synchronously and wrapped in a completed task.
            return System.Threading.Tasks.Task.FromResult(bluetoothAdapter != null && ((bluetoothAdapter.State == State.On) || (bluetoothAdapter.State == State.TurningOn)));            
        }

        public void TurnOnBluetooth()
        {
            Intent oIntent = new Intent();
            oIntent.SetAction(Android.Provider.Settings.ActionBluetoothSettings);
            // Needed because the settings screen is started from the application context rather
            // than from an activity.
            oIntent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(oIntent);
        }

        private void OnBluetoothStateChange(bool state)
        {
            BluetoothStatusChange?.Invoke(state);
        }

        private static readonly string[] providers = { "network", "gps" };

        public bool IsLocationServicesEnabled()
        {
            // From Android 9 (API 28) the manager reports one overall location switch. Older
            // versions are checked per provider and return true at the first enabled one: network
            // off and gps on gives true after two checks, and both off gives false.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.P)
            {
                var isEnabled = LocationService.IsLocationEnabled;
                    PLog.VTM("isEnabled=" + isEnabled);
                return isEnabled;
            }
                
            foreach (var provider in providers)
            {
                var isEnabled = LocationService.IsProviderEnabled(provider);
                PLog.VTM($"{provider}:{isEnabled}");
                if (isEnabled)
                    return true;
            }
            return false;
        }

        public void EnableLocationServices()
        {
            Android.App.Application.Context.StartActivity(new Intent("android.settings.LOCATION_SOURCE_SETTINGS").AddFlags(ActivityFlags.NewTask));
        }

        /// <summary>
        /// Always empty on this platform.
        /// </summary>
        public System.Drawing.Rectangle SharingViewBounds => System.Drawing.Rectangle.Empty;
    }
}
