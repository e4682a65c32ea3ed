/*
 * Tokens name a BLE operation by a string id, and NewId gives a fresh GUID string for one;
 * ScanToken also records a device address.
 */
using System;
using Valrenia.POVX.Logs;

namespace Connectivity.Droid.Discovery
{
    public class BleToken
    {
        public static string NewId() => Guid.NewGuid().ToString();
        public string Id { get; }

        public BleToken(string id)
        {
            PLog.VMC("");
            this.Id = id;
        }
    }

    public class ScanToken : BleToken
    {
        public string DeviceAddress { get; }
        public ScanToken(string id, string address) : base(id)
        {
            this.DeviceAddress = address;
        }
    }
}
