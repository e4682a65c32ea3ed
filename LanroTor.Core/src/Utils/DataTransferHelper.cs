/*
 * Static helpers for byte, bit, bitmap and string work around printer commands, with no state kept
 * between calls. They build and parse four-digit ASCII number fields, join and slice byte arrays,
 * pull bits and nibbles out of bytes, give Unix millisecond timestamps and dump byte arrays as
 * text. Other helpers merge and offset bitmaps, sum the printed length of MP and SG commands in a
 * queue, pair responses with requests by name, and cut a band of rows out of a SingleLabel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using Valrenia.POVX.Printers.Print;
using LanroTor.Core.Commands;
using Valrenia.POVX.Logs;

namespace LanroTor.Core.Utils
{
    public class DataTransferHelper
    {
        /// <summary>
        /// Writes the decimal digits as ASCII right-aligned in four bytes, padded on the left with
        /// 0x30, so 42 gives "0042". Only the last four characters are kept, so 12345 gives "2345";
        /// a minus sign is kept too, so -5 gives "00-5".
        /// </summary>
        public static byte[] ConvertDecimalToFourASCIIBytes(int Decimal)
        {
            char[] decimalChars = Decimal.ToString().ToCharArray();

            byte[] decimalBytes = new byte[decimalChars.Length];

            for (int i = 0; i < decimalBytes.Length; i++)
            {
                decimalBytes[i] = Convert.ToByte(decimalChars[i]);
            }

            byte[] numberBytes = new byte[4];
            for (int hindex = numberBytes.Length - 1, lindex = decimalBytes.Length - 1;
                hindex >= 0; hindex--, lindex--)
            {
                numberBytes[hindex] = 0x30;
                if (lindex >= 0)
                {
                    numberBytes[hindex] = decimalBytes[lindex];
                }
            }
            return numberBytes;
        }
        public static int ConvertFourASCIIBytesToDecimal(byte[] bytes)
        {
            // Stays -1 when the bytes do not parse, null included, so a caller cannot tell that
            // failure from bytes that really spell -1.
            int result = -1;
            try
            {
                result = int.Parse(Encoding.ASCII.GetString(bytes));
            }
            catch (Exception e)
            {
                PLog.VT("Error in ConvertFourASCIIBytesToDecimal , " + e.Message + "," + e.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Joins the arrays in argument order and skips null entries. It returns null when no
        /// arrays are given and an empty array when every entry is null.
        /// </summary>
        public static byte[] MergeByteArray(params byte[][] bytesParams)
        {
            byte[] resultBytes = null;

            if (bytesParams != null && bytesParams.Length != 0)
            {
                int destLength = 0;
                foreach (var bytes in bytesParams)
                {
                    if (bytes != null)
                    {
                        destLength += bytes.Length;
                    }
                }
                resultBytes = new byte[destLength];
                int curPos = 0;
                foreach (var bytes in bytesParams)
                {
                    if (bytes != null)
                    {
                        bytes.CopyTo(resultBytes, curPos);
                        curPos += bytes.Length;
                    }
                }
            }



            return resultBytes;
        }

        /// <summary>
        /// Copies from start up to but not including end; an end past the array is clamped to its
        /// length.
        /// </summary>
        public static byte[] SubArray(byte[] array, int start, int end)
        {
            if (end > array.Length)
            {
                end = array.Length;
            }
            byte[] result = new byte[end - start];
            Array.Copy(array, start, result, 0, end - start);
            return result;
        }

        public static byte GetBit(byte b, int bitNumber)
        {
            return (byte)((b & (1 << bitNumber)) != 0 ? 1 : 0);
        }

        public static byte GetHighBits(byte b)
        {
            return (byte)(b >> 4);
        }

        public static byte GetLowBits(byte b)
        {
            return (byte)(b & 0x0f);
        }

        /// <summary>
        /// Returns k bits starting at the 1-based bit position p. Example: 44 (101100) with k 3 and
        /// p 3 shifts to 1011, masks with 111 and gives 3.
        /// </summary>
        public static int BitExtracted(int number, int k, int p)
        {
            return ((1 << k) - 1) & (number >> (p - 1));
        }

        public static long GetTimestamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public static long GetTimeStampMills()
        {
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0))
                .TotalMilliseconds);
        }

        /// <summary>
        /// Returns the low 16 bits with the high byte first and the top bit of that byte forced on.
        /// Example: 300 (0x012C) gives {0x81, 0x2C}.
        /// </summary>
        public static byte[] GetLowTwoBytes(int number)
        {
            byte b1 = (byte)(number & 0xFF);
            byte b2 = (byte)((number & 0xFF00) >> 8);
            if (b2 < 0x80) { b2 += 0x80; }
            return new byte[] { b2, b1 };
        }

        /// <summary>
        /// Counts columns from x = 0 upward whose every pixel equals -1, stopping at the first
        /// column that holds any other value. A bitmap with no other value returns its full width.
        /// </summary>
        public static int CalculateWhiteColumnsLeft(AbstractBitmap bitmap)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;
            int whiteColumnsLeft = 0;
            for (int i = 0; i < width; i++)
            {
                for (int j = height - 1; j >= 0; j--)
                {
                    int pixel = bitmap.GetPixel(i, j);
                    if (pixel != (-1))
                    {
                        return whiteColumnsLeft;
                    }
                }
                whiteColumnsLeft++;
            }
            return whiteColumnsLeft;
        }

        /// <summary>
        /// Merges each later bitmap into the first, in array order, and returns that first
        /// instance; null or empty input gives null.
        /// </summary>
        public static AbstractBitmap MergeBitmaps(AbstractBitmap[] bitmaps)
        {
            AbstractBitmap result = null;
            if (bitmaps != null && bitmaps.Length > 0)
            {
                AbstractBitmap resultBmp = bitmaps[0];
                for (int i = 1; i < bitmaps.Length; i++)
                {
                    resultBmp.Merge(bitmaps[i]);
                }
                result = resultBmp;
            }
            return result;
        }

        public static AbstractBitmap HorizontalMirror(AbstractBitmap abstractBitmap)
        {
            return abstractBitmap.HorizontalMirror();
        }

        /// <summary>
        /// Each decimal value is followed by a comma and the trailing comma is kept, so {1,255}
        /// gives "1,255,".
        /// </summary>
        public static string GetStringofBytes(byte[] bytes)
        {
            string toStr = "";
            for (int i = 0; i < bytes.Length; i++)
            {
                toStr += bytes[i] + ",";
            }
            return toStr;
        }

        /// <summary>
        /// Gives lowercase hex without zero padding, each value followed by a space, so {0x0A,0xFF}
        /// gives "a ff ".
        /// </summary>
        public static string GetHexStringofBytes(byte[] bytes)
        {
            string toStr = "";
            for (int i = 0; i < bytes.Length; i++)
            {
                toStr += Convert.ToString(bytes[i], 16) + " ";
            }
            return toStr;
        }


        /// <summary>
        /// Sums GetHumanLength over MP and SG commands that carry the matching parameter type;
        /// other commands add nothing. A null queue gives -1 and an empty one gives 0. Enumeration
        /// runs over a snapshot of the concurrent queue.
        /// </summary>
        public static float GetPrintLengthForConsecutive(ConcurrentQueue<AbstractCommand> commandQueue)
        {
            float length = 0;
            if (commandQueue is null)
            {
                length = -1;
                return length;
            }
            foreach (var command in commandQueue)
            {
                switch (command.Name)
                {
                    case "MP":
                        if (command is ParameterizedCommand)
                        {
                            var mpCommand = command as ParameterizedCommand;
                            if (mpCommand != null)
                            {
                                var parameterData = mpCommand.ParameterData as MPParameterData;
                                if (parameterData != null)
                                {
                                    length += parameterData.GetHumanLength();
                                }
                            }
                        }
                        break;
                    case "SG":
                        if (command is ParameterizedCommand)
                        {
                            var sgCommand = command as ParameterizedCommand;
                            if (sgCommand != null)
                            {
                                var parameterData = sgCommand.ParameterData as SGParameterData;
                                if (parameterData != null)
                                {
                                    length += parameterData.GetHumanLength();
                                }
                            }
                        }
                        break;
                }
            }

            return length;
        }

        /// <summary>
        /// An SG request is answered by a DS response; every other request needs a response with
        /// the same name.
        /// </summary>
        public static bool IsMatched(String responseName,String requestName)
        {
            var isMatch = false;
            if(requestName=="SG" && responseName == "DS")
            {
                isMatch = true;
            }
            else if (responseName == requestName)
            {
                isMatch = true;
            }

            return isMatch;
        }

        /// <summary>
        /// The x offset goes to the bottom edge and the y offset to the left edge; offsets of zero
        /// or less are skipped.
        /// </summary>
        public static void AddOffset(AbstractBitmap AbstractBmp, int xoffset, int yoffset)
        {
            //add X offset
            if (xoffset > 0)
            {
                AbstractBmp.AddWhiteFromBottom(xoffset);
            }

            //add Y offset
            if (yoffset > 0)
            {
                AbstractBmp.AddWhiteFromLeft(yoffset);
            }
        }
        /// <summary>
        /// Copies length rows of Width / 8 bytes starting at row start, so width 384, start 10 and
        /// length 20 copy 960 bytes from offset 480. The result keeps the source offsets and width.
        /// A null label returns null, since any non-null argument passes the type check.
        /// </summary>
        public static Core.Labels.AbstractLabel GetLabeL(Labels.SingleLabel label, int start, int length)
        {
            Core.Labels.AbstractLabel rst = null;
            if(label is Core.Labels.SingleLabel)
            {

                int LabelWidth = label.Width;
                var data = new byte[(LabelWidth / 8) * length];
                Array.Copy(label.Data, (LabelWidth / 8) * ((int)start), data, 0, data.Length);

                rst = new Labels.SingleLabel(label.Xoffset, label.Yoffset, label.Width, length, data, false);
            }
           

            return rst;
        }

    }
}
