namespace LanroTor.Core.Utils
{
    public class Global
    {
        public static readonly string[] PRINTER_TYPES_SUPPORTED ={ "TMGO", "TM GO" };
        public static readonly string[] SUPPORTED_CONNECTIONS = { "BLE", "USB" };
        public static readonly string[] PRINTER_TYPES_MANUAL_CUT = { "TMGOS", "TM GO S" };

        /// <summary>
        /// Number of repeats allowed after a data validation error.
        /// </summary>
        public const int DATA_VALIDATION_ERROR_REPEAT = 5;

        /// <summary>
        /// Divisor in the SG timeout: dots / MM_DOT_UNIT / this value gives the seconds of print
        /// time.
        /// </summary>
        public const int BLE_PRINT_SPEED = 7;

        /// <summary>
        /// Command ble transmission timeout
        /// </summary>
        public const int BLE_COMMAND_TIMEOUT_SPAN = 10000;
        /// <summary>
        /// Command ble transmission timeout
        /// </summary>
        public const int BLE_COMMAND_TIMEOUT_SPAN_SHORT = 3000;

        /// <summary>
        /// Connect to the ble device timeout
        /// </summary>
        public const int BLE_CONNECT_TIMEOUT_SPAN = 10000;
        /// <summary>
        /// Set receiving data notification timeout
        /// </summary>
        public const int BLE_SET_NOTIFICATION_SPAN = 600;

        /// <summary>
        /// Discover ble services timeout
        /// </summary>
        public const int BLE_DISCOVER_SERVICES_SPAN = 600;
        /// <summary>
        /// Manual cut timeout
        /// </summary>
        public const int BLE_MANUAL_CUT_TIMEOUT = 15000;

        public const string BLE_SERVICE_UUID = "180a";

        public const int COMMAND_TIMEOUT_RETRY_COUNT = 5;

        public const int CONNECT_FAIL_RETRY_COUNT = 5;

        public const int REQUEST_FAIL_RETRY_COUNT = 5;

        public const int MAX_FEED_PAPER_LENGTH = 9999;

        /// <summary>
        /// Dots per millimetre unit, used to convert column counts in the SG timeout.
        /// </summary>
        public const int MM_DOT_UNIT = 8;

        public const int TYPE_COMPRESS = 6;

        public const int TYPE_NOT_COMPRESS = 1;

        /// <summary>
        /// Largest SG data length sent over BLE.
        /// </summary>
        public const int BLE_MAX_SG_DATA_LENGTH = 1920;

        /// <summary>
        /// Data interval sent over ble
        /// </summary>
        public const int BLE_DATA_SEND_INTERVAL = 100;

        public const int FW_BLE_DATA_SEND_INTERVAL = 150;

        /// <summary>
        /// Max time feed for a long time
        /// </summary>
        public const int MAX_TIME = 9999;

        public const int DEFAULT_OFF_TIME = 300;

        /// <summary>
        /// Min label length
        /// </summary>
        public const int MIN_LABEL_LENGTH = 56;


        public const int PHYSICAL_MARGIN = 124;

        /// <summary>
        /// Min length 
        /// </summary>
        public const int MIN_LENGTH_CUT = 56;

        public const int BLE_FW_MAX_SEND_COUNT = 5;

        public const byte WO_PARAMETER_HI = 0x00;
        public const byte WO_PARAMETER_LO = 0x02;

        /// <summary>
        /// Only supports SERIAL NUM 00-99
        /// </summary>
        public const byte SG_MAX_SERIAL_NUMBER = 99;

    }
}
