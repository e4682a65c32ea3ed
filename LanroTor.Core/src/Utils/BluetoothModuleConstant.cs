/*
 * Bluetooth LE identifiers and packet sizes for two printer families. Each family has one service
 * UUID with separate write and notify characteristic UUIDs, and a client characteristic
 * configuration UUID is shared alongside them.
 */
namespace LanroTor.Core.Utils
{
    public class BluetoothModuleConstant
    {

        public const string GT3000_SERVICE_UUID = "0003cdd0-0000-1000-8000-00805f9b0131";
        public const string GT3000_CHARACTERISTIC_WRITE_UUID = "0003cdd2-0000-1000-8000-00805f9b0131";
        public const string GT3000_CHARACTERISTIC_NOTIFY_UUID = "0003cdd1-0000-1000-8000-00805f9b0131";
        public const string CLIENT_CHARACTERISTIC_CONFIG = "00002902-0000-1000-8000-00805f9b34fb";

        public const string PoVX_SERVICE_UUID = "569a1101-b87f-490c-92cb-11ba5ea5167c";
        public const string PoVX_CHARACTERISTIC_WRITE_UUID = "569a2001-b87f-490c-92cb-11ba5ea5167c";
        public const string PoVX_CHARACTERISTIC_NOTIFY_UUID = "569a2000-b87f-490c-92cb-11ba5ea5167c";

        /* only use 20 byte as MTU_BLE  */
        public const int MTU_BLE_DEFAULT = 20;
        /// <summary>
        /// MTU sizes in bytes for specific platforms, kept next to the 20-byte default.
        /// </summary>
        public const int MTU_BLE_ANDROID = 185;
        public const int MTU_BLE_IOS_LOW = 135;
        public const int MTU_BLE_IOS_HIGH = 182;

    }   
}
