/*
 * Splits a Bluetooth LE scan record into its advertising structures and wraps each one in an
 * AdRecord holding its length byte, type byte and payload. ParseScanRecord walks the raw bytes and
 * builds the list. The instance methods then classify a record by its type code, return its
 * payload, or decode the payload as ASCII for name records.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LanroTor.Core.Utils;

namespace LanroTor.Core.Printers
{
    public class AdRecord
    {
        /// <summary>
        /// Flags
        /// </summary>
        public const int TYPE_FLAGS = 0x01;

        /// <summary>
        /// 16-bit UUIDs
        /// </summary>
        public const int TYPE_UUID16_INC = 0x02;

        /// <summary>
        /// 16-bit UUIDs 16 bits
        /// </summary>
        public const int TYPE_UUID16 = 0x03;

        /// <summary>
        /// 32-bit UUIDs 32 bits
        /// </summary>
        public const int TYPE_UUID32_INC = 0x04;

        public const int TYPE_UUID32 = 0x05;

        /// <summary>
        /// 128-bit UUIDs
        /// </summary>
        public const int TYPE_UUID128_INC = 0x06;

        public const int TYPE_UUID128 = 0x07;

        /// <summary>
        /// Local name
        /// </summary>
        public const int TYPE_NAME_SHORT = 0x08;

        /// <summary>
        ///  Local name
        /// </summary>
        public const int TYPE_NAME = 0x09;

        /// <summary>
        /// Transmit Power
        /// </summary>
        public const int TYPE_TRANSMITPOWER = 0x0A;

        /// <summary>
        /// Connection Interval
        /// </summary>
        public const int TYPE_CONNINTERVAL = 0x12;

        /// <summary>
        /// Service Data
        /// </summary>
        public const int TYPE_SERVICEDATA = 0x16;

        /// <summary>
        /// Custom advertising data type
        /// </summary>
        public const int TYPE_CUSTOMDATA = 0xFF;

        /// <summary>
        /// Holds the length byte as ParseScanRecord reads it; it counts the type byte plus the
        /// payload, so it is one more than the payload size.
        /// </summary>
        private int _length;
        private int _type;
        /// <summary>
        /// Holds the payload after the type byte; GetCustomData returns this same array, not a
        /// copy.
        /// </summary>
        private byte[] _data;

        public AdRecord(int length, int type, byte[] data)
        {
            this._length = length;
            this._type = type;
            this._data = data;
        }

        public int GetLength()
        {
            return _length;
        }

        public int GetAdType()
        {
            return _type;
        }
        /// <summary>
        /// Both name types map to "Name" and both 16-bit UUID types to "UUIDs"; the 32-bit and
        /// 128-bit UUID types fall through like any unlisted code to "Unknown Structure: " plus the
        /// decimal type.
        /// </summary>
        public override string ToString()
        {
            switch (_type)
            {
                case TYPE_FLAGS:
                    return "Flags";

                case TYPE_NAME:
                case TYPE_NAME_SHORT:
                    return "Name";

                case TYPE_UUID16:
                case TYPE_UUID16_INC:
                    return "UUIDs";

                case TYPE_TRANSMITPOWER:
                    return "Transmit Power";

                case TYPE_CONNINTERVAL:
                    return "Connect Interval";

                case TYPE_SERVICEDATA:
                    return "Service Data";

                case TYPE_CUSTOMDATA:
                    return "Custom Data";
            }
            return "Unknown Structure: " + _type.ToString();
        }

        public static List<AdRecord> ParseScanRecord(byte[] scanRecord)
        {
            List<AdRecord> records = new List<AdRecord>();
            int index = 0;
            while (index < scanRecord.Length)
            {
                int length = scanRecord[index++];
                // A zero length ends the walk, as do a length byte with nothing after it and a
                // type of zero.
                if (length == 0) break;
                if (index >= scanRecord.Length) break;
                int type = scanRecord[index] & 0xFF;
                if (type == 0) break;

                // The payload runs from the byte after the type up to index + length, exclusive,
                // which is length - 1 bytes, shortened by SubArray if the record ends early.
                // Example: {02,01,06,03,03,0F,18} first gives type 1 with payload {06} and moves
                // index to 3, then gives type 3 with payload {0F,18} and moves index to 7, ending
                // the loop.
                byte[] data = DataTransferHelper.SubArray(scanRecord, index + 1, index + length);
                records.Add(new AdRecord(length, type, data));
                // index sits on the type byte, so adding length lands on the next structure's
                // length byte.
                index += length;
            }
            return records;
        }
        /**
         * Returns true if this record contains the custome data
         */
        public bool IsCustomDataRecord()
        {
            return _type == TYPE_CUSTOMDATA;
        }

        /**
         * Returns true if this record is Flags
         */
        public bool IsFlagsRecord()
        {
            return _type == TYPE_FLAGS;
        }

        /**
         * Returns true if this record is Name
         */
        public bool IsNameRecord()
        {
            // True for either TYPE_NAME or TYPE_NAME_SHORT.
            return (_type != TYPE_NAME && _type != TYPE_NAME_SHORT) ? false : true;
        }

        /**
         * Returns the custome advertising data byte array.
         */
        public byte[] GetCustomData()
        {
            return _data;
        }


        public string GetName()
        {
            // Bytes above 0x7F decode as '?' under ASCII.
            return Encoding.ASCII.GetString(_data);
        }
    }
}
