/*
 * Encodes a one-bit-per-pixel image row by row. The packed bytes in Data are first spread into one
 * 0/1 value per pixel, then each row of Width pixels is written in one of three forms. A row equal
 * to the row above becomes only CopyPrefix. Otherwise ConstructSegments splits the row into runs;
 * when IsCompressNeed accepts them, CompressPrefix is written followed by each Segment's Compress
 * output, and if not, the row's packed bytes are copied from Data unchanged. The raw path reads
 * Width/8 bytes at offset segment/8, so it lines up with Data's rows only when Width is a multiple
 * of 8.
 */
using System.Collections.Generic;
using LanroTor.Core.Utils;
using Valrenia.POVX.Logs;

namespace LanroTor.Core.Commands.Compress
{
    /// <summary>
    /// 压缩算法
    /// 01xxxxxx 连续0，且此值有效
    /// 10xxxxxx 连续1，且此值有效
    /// 00xxxxxx 连续0,且此值有效
    /// 11xxxxxx 连续1,且此值有效
    /// </summary>
    public class RLECompressor
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public byte[] Data { get; set; }

        /// <summary>
        /// Written before a row that is given as run codes.
        /// </summary>
        private readonly byte[] CompressPrefix = new byte[] { 0xAA, 0x55 };

        /// <summary>
        /// Written on its own, with no row data after it, when a row repeats the previous one.
        /// </summary>
        private readonly byte[] CopyPrefix = new byte[] { 0xAA, 0xAA };

        public RLECompressor(int w, int h, byte[] data)
        {
            Width = w;
            Height = h;
            Data = data;
        }

        public byte[] Compress()
        {
            // Pixel index of the current row's first pixel; it advances by Width per row, so a
            // 16-pixel-wide image visits 0, 16, 32 and so on.
            var segment = 0;
            List<byte> data = new List<byte>();
            // Holds one byte per pixel, each 0 or 1, so runs can be found by comparing
            // neighbouring entries.
            var witdByte = new byte[Width * Height];
            for (int i = 0; i < Data.Length; i++)
            {
                var b = GetBinaryString(Data[i]);
                for (int j = 0; j < 8; j++)
                {
                    try
                    {
                        // Bits are taken most significant first, so bit 7 of Data[i] lands at
                        // index i*8 and bit 0 at i*8+7.
                        witdByte[i * 8 + j] = byte.Parse(b[j].ToString());
                    }
                    catch(System.Exception e)
                    {
                        // Any exception here, such as an index past Width*Height when Data holds
                        // more bits than the image, is logged and the whole result is an empty
                        // array.
                        PLog.VT("Error in Compress , " + e.Message + "," + e.StackTrace);
                        return new byte[] { };
                    }
                }
            }

            while (segment < Width * Height)
            {
                var row = DataTransferHelper.SubArray(witdByte, segment, segment + Width);
                List<Segment> segments = ConstructSegments(row);
                byte[] lastRow = null;
                // lastRow stays null for the first row, so IsColumnEqual returns false and the
                // first row is never encoded as a copy.
                if (segment > 0)
                {
                    lastRow = DataTransferHelper.SubArray(witdByte, segment-Width, segment);
                }

                if (IsColumnEqual(lastRow, row))
                {
                    data.AddRange(CopyPrefix);
                }
                else
                {
                    if (IsCompressNeed(segments))
                    {
                        data.AddRange(CompressPrefix);
                        for (int i = 0; i < segments.Count; i++)
                        {
                            data.AddRange(segments[i].Compress());
                        }
                    }
                    else
                    {
                        // Raw form: the row's Width/8 packed bytes are copied straight from Data,
                        // with no prefix before them.
                        data.AddRange(DataTransferHelper.SubArray(Data, segment/8, segment/8 + Width/8));
                    }
                }
                segment += Width;
            }
            return data.ToArray();
        }

        private string GetBinaryString(byte b)
        {
            // Convert.ToString with base 2 drops leading zeros, so 5 gives "101", which is padded
            // here to "00000101". The starting length is saved first because str grows inside the
            // loop.
            var str = System.Convert.ToString(b, 2);
            var length = str.Length;
            if (str.Length < 8)
            {
                for (int i = 0; i < 8 - length; i++)
                {
                    str = "0" + str;
                }
            }

            return str;
        }

        /// <summary>
        /// construct segments for one column
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        private List<Segment> ConstructSegments(byte[] column)
        {
            // Splits the row into runs of equal values, each a Segment whose End is exclusive. For
            // example 0,0,1,1,1,0 gives value 0 over 0..2, value 1 over 2..5 and value 0 over
            // 5..6. An empty row yields an empty list.
            var segment = new List<Segment>();
            for (int i = 0; i < column.Length; i++)
            {
                if (i == 0)
                {
                    segment.Add(new Segment(column[0], 0, 1));
                }
                else
                {
                    if (column[i] != segment[segment.Count - 1].Value)
                    {
                        segment.Add(new Segment(column[i], i, i + 1));
                    }
                    else
                    {
                        // Same value as the previous run, so that run is lengthened instead of a
                        // new one being started.
                        segment[segment.Count - 1].End = i + 1;
                    }
                }

            }

            return segment;
        }

        private bool IsCompressNeed(List<Segment> segments)
        {
            // Runs alternate between 0 and 1, so twice the number of one-runs plus one is an upper
            // bound on the number of runs.
            var count = 0;
            for (int k = 0; k < segments.Count; k++)
            {
                if (segments[k].Value == 1)
                {
                    count++;
                }
            }

            // Compression is chosen only when that bound is below the raw size of Width/8 bytes.
            // For Width 48 the raw row is 6 bytes, so two one-runs (2*2+1 = 5) compress and three
            // (7) do not.
            if (count *2 + 1 < Width/8)
            {
                return true;
            }

            return false;
        }

        private bool IsColumnEqual(byte[] last, byte[] current)
        {
            // With no previous row the answer is false; otherwise each position of current is
            // compared with the same position in last.
            if (last != null)
            {
                for (int i = 0; i < current.Length; i++)
                {
                    if (current[i] != last[i])
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// One run of identical pixel values, covering Start up to but not including End, encoded by
    /// Compress into bytes whose top bit carries the value.
    /// </summary>
    public class Segment
    {
        public int Start { get; set; }

        public int End { get; set; }

        public int Value { get; set; }

        public Segment(int value, int start, int end)
        {
            Start = start;
            End = end;
            Value = value;
        }

        public byte[] Compress()
        {
            // Only 0 and 1 can be encoded, since the value occupies a single bit of each code
            // byte.
            if (Value != 0 && Value != 1)
            {
                throw new LanrotorException("Data error, not permit values except 0 and 1");
            }

            // For example, a run of 200 zeros gives 0x7F followed by 73. The second byte carries the
            // value in its top bit like the first, so runs longer than 254 are split into several
            // codes.
            var length = End - Start;
            var max = 127 + 127;
            if (length > max)
            {
                var head = new Segment(Value, Start, Start + max).Compress();
                var tail = new Segment(Value, Start + max, End).Compress();
                var joined = new byte[head.Length + tail.Length];
                head.CopyTo(joined, 0);
                tail.CopyTo(joined, head.Length);
                return joined;
            }

            //正整数
            if (length >= 127)
            {
                // Runs of 127 to 254 take two bytes: 0x7F or 0xFF as a marker, then the remainder
                // over 127.
                var data = new byte[2];
                if (Value == 0)
                {
                    data[0] = 0x7F;
                    data[1] = (byte)(length - 127);
                }
                else
                {
                    data[0] = 0xFF;
                    // For example, a run of 130 ones gives 0xFF, then 3 + 128 = 0x83.
                    data[1] = (byte)(length - 127 + 128);
                }

                return data;
            }
            else
            {
                // Runs shorter than 127 fit in one byte, with the length in the low seven bits and
                // the value in the top bit, so 5 ones give 0x85 and 5 zeros give 0x05.
                var data = new byte[1];
                if (Value == 0)
                {
                    data[0] = (byte)(length);
                }
                else
                {
                    data[0] = (byte)(0x80 + length);
                }

                return data;
            }
        }
    }
}
