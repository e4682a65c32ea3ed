/*
 * Packs a raster image into a 1-bit mask, one bit per pixel with the most significant bit first.
 * Pixels for which the config's threshold test is true become set bits. A negative X or Y offset
 * drops leading source columns or rows; a positive one shifts the pixels right or down with blank
 * bits. The left margin adds blank rows before the image, and the right margin adds blank rows
 * after it. The first and last output rows holding set bits are returned as the content range.
 */
using Valrenia.POVX.Printers.Print;
using System.Diagnostics;
using Valrenia.POVX.Logs;
using System;


namespace Valrenia.POVX.Printers.Data
{
    public class BitmaskConverter
    {
        private const bool DoChecksum = true;

        private readonly PrintConfig.ImageConverterConfig config;
        public BitmaskConverter(PrintConfig.ImageConverterConfig config)
        {
            this.config = config;
        }

        public ImageBitmask ConvertToBitmask(IRasterImageSource bitmap)
        {
            if (bitmap == null) return null;

            int width = bitmap.Width;
            int height = bitmap.Height;

            int xo = config.XOffset;
            int yo = config.YOffset;
            var xoPre = xo < 0 ? -xo : 0;
            var yoPre = yo < 0 ? -yo : 0;
            var width2 = width + xo;
            var height2 = height + config.LeftMargin + config.RightMargin + yo;

            if (width2 <= 0 || height2 <= 0)
            {
                PLog.VTM($"Illegal final image size: {width}x{height} => {width2}x{height2} (Offsets: {xo}, {yo})");
                return new ImageBitmask(new byte[] { 0xFF }, 8, 1);
            }

            // Pads the row width up to a multiple of 8 so each row is whole bytes; e.g. width2 13
            // gives margin 5, marginMask 3, width2 16.
            var margin = width2 % 8;
            var marginMask = margin > 0 ? 8 - margin : 0;
            width2 += marginMask;



            PLog.VT($"Start convert bitmap: {width}x{height} => {width2}x{height2}");
            var convertTimer = new Stopwatch();
            convertTimer.Start();

            long chsm = 0;

            var bitmask = new byte[width2 * height2 / 8];


            var pos = width2 * (config.LeftMargin + yo + yoPre) / 8;


            int bitmap_top = int.MaxValue;
            int bitmap_bottom = -1;


            var readWidth = width - xoPre;
            var readBuf = new int[readWidth];

            for (var y = yoPre; y < height; ++y)
            {
                var bitRow = (byte)0;
                var j = 0;
                var pixelsAdded = false;


                // A positive X offset skips xo / 8 zero bytes and counts the remaining xo % 8 bits
                // as already placed, so the first byte is written early with zero high bits; e.g.
                // xo 10 skips 1 byte and the first byte holds 6 pixels. Each row thus fills
                // exactly width2 / 8 bytes.
                if (xo > 0)
                {
                    pos += xo / 8;
                    j += xo % 8;
                }



                bitmap.GetPixels(readBuf, 0, xoPre, y, readWidth, 1);
                for (var i = 0; i < readWidth; ++i)
                {

                    var px = readBuf[i];

                    bitRow <<= 1;
                    if (config.IsBelowThreshold(px))
                    {
                        bitRow |= 1;
                    }

                    if (++j == 8)
                    {
                        bitmask[pos++] = bitRow;
                        pixelsAdded = pixelsAdded || (bitRow != 0);
                        j = 0;
                        chsm = chsm * 97 + bitRow;
                    }
                }

                // Writes the partial last byte: j equals 8 - marginMask here, so the shift moves
                // its j pixels to the high bits and leaves the padding bits zero.
                if (j > 0)
                {
                    bitRow <<= marginMask;
                    bitmask[pos++] = bitRow;
                    pixelsAdded = pixelsAdded || (bitRow != 0);
                }

                if (pixelsAdded)
                {

                    // Content rows are counted in output rows, which include the left margin and y offset.
                    var bitI = y + config.LeftMargin + yo;
                    bitmap_top = Math.Min(bitmap_top, bitI);
                    bitmap_bottom = Math.Max(bitmap_bottom, bitI);
                }
            }



            convertTimer.Stop();
            PLog.VT($"End convert bitmap. Took: {convertTimer.ElapsedMilliseconds}ms");

            PLog.VT($"{width}x{height}=>{width2}x{height2}");

            PLog.V("bitCS=" + chsm);



            // No row had a set bit, so both bounds are -1, which ImageBitmask turns into a range
            // covering the whole height.
            if (bitmap_top == int.MaxValue)
            {
                bitmap_top = -1;
            }



            return new ImageBitmask(bitmask, width2, height2, bitmap_top, bitmap_bottom);
        }
    }
}
