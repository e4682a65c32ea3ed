/*
 * Event data carrying the Android scan result for one device found during a BLE scan.
 */
using System;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Android.OS;
using Valrenia.POVX.Logs;

namespace Connectivity.Droid.Discovery
{
    public class DeviceDiscoveredEventArgs : EventArgs
    {
		public ScanResult ScanResult { get; }

		public DeviceDiscoveredEventArgs(ScanResult r)
        {
	        ScanResult = r;
        }
    }
}
