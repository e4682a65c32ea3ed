using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Print;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using LanroTor.Core.Commands;
using LanroTor.Core.Utils;

namespace LanroTor.Core.Labels
{
    /// <summary>
    /// Turns a bitmap into 1-bit column data. Each column is read bottom to top, and dark pixels
    /// become 1.
    /// </summary>
    public class BitmapConverter
    {
        protected int Xoffset { get; set; }
        protected int Yoffset { get; set; }

        private readonly IBitmap bitmap;

        public BitmapConverter(IBitmap bitmap, int xOffset, int yOffset)
        {
            this.bitmap = bitmap;
            this.Xoffset = xOffset;
            this.Yoffset = yOffset;
        }

        /// <summary>
        /// Comvertes a bitmap into a SingleLabel structure, de-synchs every eight vertical pixels.
        /// </summary>
        /// <returns>最终返回包含所有指令信息的SingleLabel对象，初始化的对象是返回单色图片内容的</returns>
        /// <exception cref="LanrotorException">Is thrown when height of given bitmap is not a factor of 8</exception>
        public SingleLabel ConvertToSingleLabel()
        {
            if (bitmap != null)
            {
                int width = bitmap.Width;
                int height = bitmap.Height;

                // Throw error because every eight vertical bits are not byte divisible 
                if (height % 8 != 0) { throw new LanrotorException("Bitmp error: The bitmap's height is not divisible by " + (8).ToString()); }
                Valrenia.POVX.Logs.PLog.VT("Start convert bitmap: " + width + "x" + height);

                var swRaw = new Stopwatch();
                swRaw.Start();

                //logging the formatted bitmap for debug purposes
                long longCS = 0;
                List<byte> bitArray = new List<byte>();
                for (int x = 0; x < width; x++)
                {
                    for (int y = height - 1; y >= 0; y--)
                    {
                        int pixel = bitmap.GetPixel(x, y);
                        RGBA pixelRGB = new RGBA(pixel);
                        //according to ITU BT-709, color sensitivity factors:
                        int pixelRGBInt = pixelRGB.R * 2126 + pixelRGB.G * 7152 + pixelRGB.B * 722;
                        //we assume that each pixel is black, and start to transform for each pixel. Slight gray would be ok elsewise print white
                        if (pixelRGBInt < 2295000)
                        {
                            bitArray.Add(1);
                        }
                        else
                        {
                            bitArray.Add(0);
                        }
                    }
                }

                //bit stripping
                swRaw.Stop();

                var swOptimize = new Stopwatch();
                swOptimize.Start();

                // The bits run column after column, so each column adds height/8 bytes. Because
                // height is a multiple of 8, the total divides exactly.
                byte[] bytes = new byte[bitArray.Count / 8];
                int bytesIndex = 0;
                for (int i = 0; i < bitArray.Count; i = i + 8)
                {
                    // The first bit becomes the most significant bit; for example the bits
                    // 10000001 give 129.
                    string andBits = "" + bitArray[i] + bitArray[i + 1] + bitArray[i + 2] + bitArray[i + 3] + bitArray[i + 4] + bitArray[i + 5] +
                       bitArray[i + 6] + bitArray[i + 7];

                    bytes[bytesIndex++] = (byte)(Convert.ToInt32(andBits, 2));
                    // A running checksum that is only logged; it can overflow and wrap.
                    longCS = (longCS * 97) + bytes[bytesIndex - 1];
                }

                swOptimize.Stop();
                PLog.V("End convert bitmap. Took: " + (swRaw.ElapsedMilliseconds + swOptimize.ElapsedMilliseconds) + "ms=" + swRaw.ElapsedMilliseconds + "+" + swOptimize.ElapsedMilliseconds);
                PLog.V("bitCS=" + longCS);
                // height is passed as the width argument and width as the height, so the label's
                // Width is the dots across a column and its Height is the number of columns.
                var label = new SingleLabel(this.Xoffset, this.Yoffset, height, width, bytes);
                return label;
            }
            else
            {
                // A null bitmap gives null, not an exception.
                return null;
            }
        }
    }
}
