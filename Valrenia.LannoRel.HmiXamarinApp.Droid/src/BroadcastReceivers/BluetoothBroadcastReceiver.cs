/*
 * Reports Bluetooth on/off changes through a callback. On each adapter state-change broadcast, it
 * reads the default adapter's current state and passes true only when that state is On.
 */
using System;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.BroadcastReceivers
{
    [BroadcastReceiver(Enabled = false, Exported = false)]
    [Android.App.IntentFilter(new[] { BluetoothAdapter.ActionStateChanged })]
    public class BluetoothBroadcastReceiver : BroadcastReceiver
    {
        private Action<bool> blutoothEnabled = null;

        // This constructor leaves the callback null, so broadcasts received by such an instance
        // are ignored.
        public BluetoothBroadcastReceiver(){}

        public BluetoothBroadcastReceiver(Action<bool> blutoothEnabled)
        {
            this.blutoothEnabled = blutoothEnabled;
        }
        
        public override void OnReceive(Context context, Intent intent)
        {
            var action = intent.Action;

            if (action.Equals(BluetoothAdapter.ActionStateChanged))
            {
                BluetoothAdapter bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
                // Intermediate states such as turning on or turning off are reported as false.
                blutoothEnabled?.Invoke(bluetoothAdapter.State == State.On);
            }
        }
    }


}
