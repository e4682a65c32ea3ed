using System;
using System.IO;
using System.Threading.Tasks;

using Android.Bluetooth;
using Java.Util;
using Valrenia.POVX.Printers.Connection;

namespace ThermomarkOld.Droid.Driver
{
    /// <summary>
    /// The RFCOMM link: Connect opens a socket to the printer for one activity, Disconnect closes
    /// it again. Tokens need no extra steps, since the printer keeps no session.
    /// </summary>
    public partial class ThermomarkDroidBtcConnectionManager
    {
        // Serial Port Profile, the service the printer takes its print files on
        private static readonly UUID SPP_UUID = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

        private BluetoothSocket socket;

        public void ResetErrorState()
        {
        }

        /// <summary>
        /// Throws an IOException when the printer does not answer.
        /// </summary>
        public void Connect()
        {
            var device = adapter.GetRemoteDevice(address);
            var newSocket = device.CreateRfcommSocketToServiceRecord(SPP_UUID);
            newSocket.Connect();
            socket = newSocket;
        }

        public void Disconnect(bool reconnect)
        {
            socket?.Close();
            socket = null;
        }

        public void RequestConnection(IConnectionToken token)
        {
        }

        public void ReleaseConnection(IConnectionToken token)
        {
        }

        public Task AutoReconnect(bool isError)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Writes to the socket opened by Connect.
        /// </summary>
        public void Write(byte[] data)
        {
            var output = socket.OutputStream;
            output.Write(data, 0, data.Length);
            output.Flush();
        }
    }
}
