/*
 * Integer codes for cartridge tape widths and for cartridge or printer status.
 */
namespace LanroTor.Core.Utils
{
    public class CartridgeConstant
    {
        /* 2020-02-10 */
        public const int TYPE_MM_6 = 0x00;
        /// <summary>
        /// Width codes are not in size order: 16 mm is 0x0d, and 0x07 belongs to TYPE_MM_EXCEPTION
        /// rather than to a width.
        /// </summary>
        public const int TYPE_MM_10 = 0x01;
        public const int TYPE_MM_12 = 0x02;
        public const int TYPE_MM_14 = 0x03;
        public const int TYPE_MM_16 = 0x0d;
        public const int TYPE_MM_18 = 0x04;
        public const int TYPE_MM_22 = 0x05;
        public const int TYPE_MM_24 = 0x06;  
        public const int TYPE_MM_26 = 0x08;
        public const int TYPE_MM_28 = 0x09;
        public const int TYPE_MM_32 = 0x0a;
        public const int TYPE_MM_36 = 0x0b;
        public const int TYPE_MM_40 = 0x0c;
        public const int TYPE_MM_EXCEPTION = 0x07;
        
        /// <summary>
        /// Status codes run from 0 to 6, with 0 meaning a valid cartridge.
        /// </summary>
        public const int STATUS_CARTRIDGE_VALID = 0;
        public const int STATUS_CARTRIDGE_INVALID = 1;
        public const int STATUS_CARTRIDGE_UNMOUNT = 2;
        public const int STATUS_CUTTER_ERROR = 3;
        public const int STATUS_CABIN_OPEN = 4;
        public const int STATUS_CANCEL_PRINT = 5;
        public const int VALIDATION_ERROR = 6;
    }
}
