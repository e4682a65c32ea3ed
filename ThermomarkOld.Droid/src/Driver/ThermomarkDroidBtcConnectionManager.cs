/*
 * Holds a Bluetooth adapter and device address for one connection and exposes connection status
 * members and events. IsConnected reports true whatever the adapter's state, because _isConnected
 * returns a constant. The other status properties are get-only and are not assigned by this
 * constructor.
 */
using System;

using Android.Bluetooth;
using Valrenia.POVX.Printers.Connection;

namespace ThermomarkOld.Droid.Driver
{
    public partial class ThermomarkDroidBtcConnectionManager : IConnectionManager, IConnectionStatusProvider
    {
        private readonly BluetoothAdapter adapter;
        private readonly string address;

        public ThermomarkDroidBtcConnectionManager(BluetoothAdapter adapter, string address)
        {
            // Only the private fields are set here; the public Address property is left
            // unassigned.
            this.adapter = adapter;
            this.address = address;
        }

        public bool IsConnected => _isConnected();

        private bool _isConnected() => true;


        public long LastConnectedTimestamp { get; }

        public string Address { get; }

        public bool CanSendData { get; }

        public bool IsBusy { get; }

        public ConnectionErrorState ConnectionErrorState { get; }

        public event ChangedConnectionStateHandler ChangedConnectionState;
        public event BusyStatusChangedHandler BusyStatusChanged;
        public event EventHandler<ErrorStateChangedArgs> ErrorStateChanged;
    }
}
