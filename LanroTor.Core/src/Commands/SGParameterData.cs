/*
 * Holds the fields of an SG image command and builds its Value as X, Y, W, H and TYPE separated by
 * commas, followed by the image bytes, the serial byte and two checksum bytes. There is no comma
 * between the image bytes and the serial. CompressData chooses between RLE-compressed and raw
 * image bytes. In both cases the checksum is the sum of every image byte sent plus SERIAL, reduced
 * by GetLowTwoBytes. Value is only built when CompressData is called, so SERIAL must be set first.
 */
using Valrenia.POVX.Logs;
using System;
using System.Text;
using LanroTor.Core.Commands.Compress;
using LanroTor.Core.Utils;

namespace LanroTor.Core.Commands
{
    public class SGParameterData : AbstractParameterData
    {
        public byte[] X { get; set; }
        public byte[] Y { get; set; }
        public byte[] W { get; set; }
        public byte[] H { get; set; }
        public byte TYPE { get; set; }
        public byte[] DATA { get; set; }
        public byte SERIAL { get; set; }
        public byte SUMH { get; set; }
        public byte SUML { get; set; }
        /// <summary>
        /// Set from the previous SG reply by the sending loop; it is not part of the Value built
        /// here.
        /// </summary>
        public int LeftColumnsLastSG { get; set; }

        public SGParameterData(byte[] x, byte[] y, byte[] w, byte[] h,  byte tYPE,  byte[] dATA)
        {
            X = x;
            Y = y;
            W = w;
            H = h;
            TYPE = tYPE;
            DATA = dATA;
            Name = "SG";
        }

        public void CompressData(bool compress)
        {
            if (compress)
            {
                byte[] compressedData = Compress(DATA);
                // Worked example: compressed bytes 3, 5 and 250 with SERIAL 7 give a sum of 265
                // before GetLowTwoBytes.
                int sumOfData = 0;
                for (int i = 0; i < compressedData.Length; i++)
                {
                    sumOfData = sumOfData + compressedData[i];
                }
                sumOfData = sumOfData + SERIAL;
                byte[] sum = DataTransferHelper.GetLowTwoBytes(sumOfData);
                PLog.VT("Compressed Data Validation Low 2 bytes are:" + sum[0] + "," + sum[1]);
                Value = DataTransferHelper.MergeByteArray(
                    X,
                    Encoding.ASCII.GetBytes(","),
                    Y,
                    Encoding.ASCII.GetBytes(","),
                    W,
                    Encoding.ASCII.GetBytes(","),
                    H,
                    Encoding.ASCII.GetBytes(","),
                    new byte[] { TYPE },
                    Encoding.ASCII.GetBytes(","),
                    compressedData,
                    new byte[] { SERIAL },
                    Encoding.ASCII.GetBytes(","),
                    new byte[] { sum[0] },
                    Encoding.ASCII.GetBytes(","),
                    new byte[] { sum[1] }
                    );
            } else
            {
                // Same layout and checksum as the compressed branch, but summed over the raw DATA
                // bytes.
                int sumOfData = 0;
                for (int i = 0; i < DATA.Length; i++)
                {
                    sumOfData = sumOfData + DATA[i];
                }
                sumOfData = sumOfData + SERIAL;
                byte[] sum = DataTransferHelper.GetLowTwoBytes(sumOfData);
                PLog.VT("Not Compressed Data Validation Low 2 bytes are:" + sum[1] + "," + sum[0]);
                Value = DataTransferHelper.MergeByteArray(
                    X,
                    Encoding.ASCII.GetBytes(","),
                    Y,
                    Encoding.ASCII.GetBytes(","),
                    W,
                    Encoding.ASCII.GetBytes(","),
                    H,
                    Encoding.ASCII.GetBytes(","),
                    new byte[] { TYPE },
                    Encoding.ASCII.GetBytes(","),
                    DATA,
                    new byte[] { SERIAL },
                    Encoding.ASCII.GetBytes(","),
                    new byte[] { sum[0] },
                    Encoding.ASCII.GetBytes(","),
                    new byte[] { sum[1] }
                    ); 
            }
        }

        /// <summary>
        /// W and H are parsed as ASCII decimal integers for the RLE compressor. Any failure is
        /// logged and leaves an empty array, so the Value has no image bytes and the checksum
        /// reduces to SERIAL alone.
        /// </summary>
        private byte[] Compress(byte[] dATA)
        {
            PLog.VT("SG Data size before compress:" + dATA.Length + "bytes");
            byte[] compressedData = new byte[0];
            try
            {
                compressedData = new RLECompressor(
                    int.Parse(Encoding.ASCII.GetString(W)),
                    int.Parse(Encoding.ASCII.GetString(H)),
                    DATA
                    ).Compress();
                PLog.VT("SG Data size after compress:" + compressedData.Length + "bytes");
            }
            catch (Exception ex)
            {
                PLog.VT("Error in Compress in SGParameterData.cs , " + ex.Message + "," + ex.StackTrace);
            }
            return compressedData;
        }

        /// <summary>
        /// Parses H as an ASCII decimal number and divides it by 8. For example, "0080" gives 10.0.
        /// Returns -1 if parsing fails.
        /// </summary>
        public float GetHumanLength()
        {
            float length = -1f;
            try
            {
                length = int.Parse(Encoding.ASCII.GetString(H)) / 8.0f;
            }
            catch (Exception ex)
            {
                PLog.VT("Error in GetHumanLength in SGParameterData.cs , " + ex.Message + "," + ex.StackTrace);
            }
            return length;
        }
    }
}
