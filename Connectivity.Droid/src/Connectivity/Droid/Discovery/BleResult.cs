/*
 * Result types for BLE discovery: BleResult wraps one Android scan result, and BleServicesResult
 * pairs such a result with the BluetoothGatt connection whose services were found for it.
 */
using Android.Bluetooth.LE;

namespace Connectivity.Droid.Discovery
{
    public class BleServicesResult : Valrenia.POVX.Discovery.IDiscoveryResult
    {
        public readonly BleResult baseResult;
        public readonly Android.Bluetooth.BluetoothGatt gatt;

        public BleServicesResult(BleResult baseResult, Android.Bluetooth.BluetoothGatt gatt)
        {
            this.baseResult = baseResult;
            this.gatt = gatt;
        }
    }

    public class BleResult : Valrenia.POVX.Discovery.IDiscoveryResult
    {
        public readonly Android.Bluetooth.LE.ScanResult scanResult;

        public BleResult(ScanResult r)
        {
            this.scanResult = r;
        }
    }
}
