/*
 * Byte codes for nine cache sizes named 1000 to 9000; the values rise by one from 0x31 to 0x39 in
 * the same order as the sizes.
 */
namespace LanroTor.Core.Utils.Constants
{
    public class CacheConstant
    {
        public const byte CACHE_1000_BYTE = 0x31;
        public const byte CACHE_2000_BYTE = 0x32;
        public const byte CACHE_3000_BYTE = 0x33;
        public const byte CACHE_4000_BYTE = 0x34;
        public const byte CACHE_5000_BYTE = 0x35;
        public const byte CACHE_6000_BYTE = 0x36;
        public const byte CACHE_7000_BYTE = 0x37;
        public const byte CACHE_8000_BYTE = 0x38;
        public const byte CACHE_9000_BYTE = 0x39;
    }
}
