// Stands in for Android.Content.Context/ContextWrapper of Mono.Android: system services and broadcast receivers.
using System.Collections.Generic;
using System.Linq;
using Android.Bluetooth;

namespace Android.Content
{
    public partial class Context : Java.Lang.Object
    {
        public const string BluetoothService = "bluetooth";
        public const string LocationService = "location";
        public const string InputMethodService = "input_method";

        private static readonly Dictionary<string, object> systemServices = new Dictionary<string, object>();
        private static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> receivers =
            new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

        public virtual object GetSystemService(string name)
        {
            lock (systemServices)
            {
                if (!systemServices.ContainsKey(BluetoothService))
                {
                    systemServices[BluetoothService] = new BluetoothManager();
                }
                if (!systemServices.ContainsKey(LocationService))
                {
                    systemServices[LocationService] = new Android.Locations.LocationManager();
                }
                if (!systemServices.ContainsKey(InputMethodService))
                {
                    systemServices[InputMethodService] = new Android.Views.InputMethods.InputMethodManager();
                }
                return systemServices.TryGetValue(name, out var service) ? service : null;
            }
        }

        /// <summary>
        /// A null receiver registers nothing (Android then only returns a sticky broadcast; none are kept here).
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            if (receiver == null)
            {
                return null;
            }
            lock (receivers)
            {
                receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
            }
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
            {
                receivers.RemoveAll(r => r.Key == receiver);
            }
        }

        /// <summary>
        /// Delivers the intent to every registered receiver whose filter holds its action: on the UI thread
        /// once the host started the main looper (as Android does), else at once on the caller's thread.
        /// </summary>
        public virtual void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (receivers)
            {
                targets = receivers.Where(r => r.Value.HasAction(intent.Action)).Select(r => r.Key).ToList();
            }
            foreach (var receiver in targets)
            {
                if (AndroidHost.Ui.Looper.Main != null)
                {
                    AndroidHost.Ui.Looper.Main.Post(() => receiver.OnReceive(this, intent));
                }
                else
                {
                    receiver.OnReceive(this, intent);
                }
            }
        }
    }

    public partial class ContextWrapper : Context
    {
    }
}
