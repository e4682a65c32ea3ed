/*
 * Turns one page image of a print job, received as a base64 PNG data URL, into an uncompressed
 * bitmap file in the job's directory and returns the path. Android decodes the PNG;
 * WriteBitmapToFile1Bit then writes a 1 bit per pixel BMP with a black and white palette,
 * thresholding each pixel by brightness. A 24 bit writer produces a BMP with a plain BGR pixel
 * layout. Both writers emit every header field through little-endian helpers, so each field's byte
 * width must match the BMP layout exactly.
 */
using System;
using System.Collections.Concurrent;
using System.IO;

using Android.Graphics;
using ThermomarkOld.Core.Driver;
using ThermomarkOld.Core.Model;

using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Print;

namespace ThermomarkOld.Droid.Driver
{

    public class ThermomarkPrintManagerDroid : ThermomarkPrintManager
    {
        private readonly ConcurrentDictionary<Valrenia.POVX.Printers.Print.PrintJobID, ThermomarkPrintJob> printJobsQueue = new ConcurrentDictionary<Valrenia.POVX.Printers.Print.PrintJobID, ThermomarkPrintJob>();

        private readonly ConcurrentQueue<PrintJobID> printQueue = new ConcurrentQueue<PrintJobID>();

        public ThermomarkPrintManagerDroid(IThermomarkPrinter printer) : base(printer)
        {

        }

        /// <summary>
        /// Returns the written file path, or null when Android cannot decode the image data.
        /// </summary>
        public override string WriteBase64BitmapToFile(in PrintJobID jobId, in int seq, in int total, in string b64Bitmap)
        {
            // The prefix is removed by length only and is never compared, so the input must begin
            // with exactly this PNG data URL prefix; shorter input throws, and invalid base64
            // makes FromBase64String throw.
            var bitmapOnly = b64Bitmap.Substring("data:image/png;base64,".Length);
            var data = Convert.FromBase64String(bitmapOnly);

            // Decodes to 32 bit ARGB so that GetPixels returns full colour values; the zero
            // densities request no density scaling.
            var options = new BitmapFactory.Options
            {
                InPreferredConfig = Bitmap.Config.Argb8888,
                InDensity = 0,
                InScreenDensity = 0,
                InTargetDensity = 0
            };

            var dir = Printer.Driver.GetPrintJobDir(jobId);
            // The page number is one-based: job GUID g with seq 0 becomes file "g-1.bmp".
            var strSeq = Convert.ToString(seq + 1);
            var fileName = jobId.Guid.ToString() + "-" + strSeq;

            var filePath = Path.Combine(dir, fileName + ".bmp");

            using var perioBitmapTarget = BitmapFactory.DecodeByteArray(data, 0, data.Length, options);
            if (perioBitmapTarget != null)
            {
                try
                {
                    PLog.VTM($"Decoded Android Bitmap: {strSeq} of {total} = {perioBitmapTarget.Width}x{perioBitmapTarget.Height}");
                    WriteBitmapToFile1Bit(perioBitmapTarget, filePath);

                    PLog.VTM($"Wrote Bitmap To File: {filePath} size {new FileInfo(filePath).Length}");
                    return filePath;
                }
                finally
                {
                
                    // Frees the native pixel memory once the file is written or the write has
                    // thrown.
                    perioBitmapTarget.Recycle();
                }
            }
            return null;
        }

        /// <summary>
        /// Writes bitmap with no compression into a 24bpp Bitmap
        /// The pixels are stored in memory like 24bpp Bitmap with a header!
        /// </summary>
        /// <param name="bmp"></param>
        /// <param name="dstPath"></param>
        private void WriteBitmapToFile(Bitmap bmp, string dstPath)
        {
            using var fileStream = new FileStream(dstPath, FileMode.Create, FileAccess.Write);
            try
            {
                AndroidBitmapInfo info = bmp.GetBitmapInfo();
                int width = (int)info.Width;
                int height = (int)info.Height;
                // Row length is three bytes per pixel plus width % 4; for width 10 that is 30 + 2
                // = 32 bytes, and the two extra bytes stay zero because only the first 3 * width
                // entries are ever assigned.
                int size = width * 3 + (width % 4);
                int offset = height * size;
                short type = 0x4D42; //bm
                // 54 is the 14-byte file header plus the 40-byte DIB header; pixels follow
                // directly with no palette.
                long totalfilesize = 54 + offset;
                short reserved1 = 0; short reserved2 = 0;
                long offsetFileLocationOfPixelArray = 54;

                writeWord(fileStream, in type);
                writeDword(fileStream, in totalfilesize);
                writeWord(fileStream, in reserved1);
                writeWord(fileStream, in reserved2);
                writeDword(fileStream, in offsetFileLocationOfPixelArray);

                // DIB Header

                long DIBHeaderSize = 40;
                long widthPixals = width;
                long hieghtPixals = height;
                short NumberOfColorsPlous = 1;
                short BitPerPixel = 24;
                long LeaveAsZero1 = 0;
                long LeaveAsZero2 = 0;
                long LeaveAsZero3 = 0;
                long LeaveAsZero4 = 0;
                long LeaveAsZero5 = 0;
                long LeaveAsZero6 = 0;
                // After width, height, planes and bit count, the six remaining DIB fields are
                // written as zeros.
                writeDword(fileStream, in DIBHeaderSize);
                writeLong(fileStream, in widthPixals);
                writeLong(fileStream, in hieghtPixals);
                writeWord(fileStream, in NumberOfColorsPlous);
                writeWord(fileStream, in BitPerPixel);
                writeDword(fileStream, in LeaveAsZero1);
                writeDword(fileStream, in LeaveAsZero2);
                writeLong(fileStream, in LeaveAsZero3);
                writeLong(fileStream, in LeaveAsZero4);
                writeDword(fileStream, in LeaveAsZero5);
                writeDword(fileStream, in LeaveAsZero6);

                int[] row = new int[width];
                byte[] bytes = new byte[size];

                for (int y = 0; y < info.Height; y++)
                {
                    bmp.GetPixels(row, 0, width, 0, y, width, 1);
                    for (int x = 0; x < width; x++)
                    {
                        // Android colour ints are ARGB, so the low byte is blue; alpha is dropped
                        // and BGR is stored in that order.
                        bytes[3 * x] = (Byte)(row[x] & 0xff); //B
                        bytes[3 * x + 1] = (Byte)((row[x] >> 8) & 0xff); //G
                        bytes[3 * x + 2] = (Byte)((row[x] >> 16) & 0xff); //R
                    }
                    fileStream.Write(bytes);
                }
                fileStream.Flush();
            }
            finally
            {
                fileStream.Close();
            }
        }

        /// <summary>
        /// Writes bitmap with no compression into a 1bpp Bitmap
        /// The pixels are stored in memory like 1bpp Bitmap with a header and a two color palette!
        /// </summary>
        /// <param name="bmp"></param>
        /// <param name="dstPath"></param>
        private void WriteBitmapToFile1Bit(Bitmap bmp, string dstPath)
        {
            using var fileStream = new FileStream(dstPath, FileMode.Create, FileAccess.Write);
            try
            {
                AndroidBitmapInfo info = bmp.GetBitmapInfo();
                int width = (int)info.Width;
                int height = (int)info.Height;

                // For width 10: padding_x = 6, width_bytes = 2, padding_bytes = 2, row_size_bytes
                // = 4, and with height 3 size = 12 and the file is 74 bytes.
                int padding_x = width % 8 == 0 ? 0 : 8 - (width % 8);                           // number of pixels of padding in each row
                int width_bytes = (int)Math.Ceiling(width / 8d);                                // number of bytes per row
                int padding_bytes = width_bytes % 4 == 0 ? 0 : 4 - (width_bytes % 4);           // number of bytes of padding of each row
                int row_size_bytes = width_bytes + padding_bytes;                               // number of bytes per row (ofsets are always a multiple of 4-bytes)
                int size = height * row_size_bytes;                                             // total size of the bitmap data

                short type = 0x4D42; //bm
                // The extra 8 bytes hold the two 4-byte palette entries that sit between the
                // headers and the pixels.
                long totalfilesize = 54 + 8 + size;
                short reserved1 = 0; short reserved2 = 0;
                long offsetFileLocationOfPixelArray = 54 + 8;

                writeWord(fileStream, in type);
                writeDword(fileStream, in totalfilesize);
                writeWord(fileStream, in reserved1);
                writeWord(fileStream, in reserved2);
                writeDword(fileStream, in offsetFileLocationOfPixelArray);

                // DIB Header
                long DIBHeaderSize = 40;
                long widthPixals = width;
                long hieghtPixals = height;
                short NumberOfColorsPlous = 1;
                short BitPerPixel = 1;                   // Bits per pixel 
                long compression = 0;                    // no compression
                long image_size = 0;                     // may be 0 for uncompressed images
                // BMP resolution is given in pixels per metre; 2835 is roughly 72 DPI.
                long horozntal_resolution = 2835;       // Horozental resolution for printers
                long vertical_resolution = 2835;        // Vertical resolution for printers
                long colors_used = 2;                                  // number of colors used in the image
                long colors_required = 0;                            // 0 = all colors
                writeDword(fileStream, in DIBHeaderSize);
                writeLong(fileStream, in widthPixals);
                writeLong(fileStream, in hieghtPixals);
                writeWord(fileStream, in NumberOfColorsPlous);
                writeWord(fileStream, in BitPerPixel);
                writeDword(fileStream, in compression);
                writeDword(fileStream, in image_size);
                writeLong(fileStream, in horozntal_resolution);
                writeLong(fileStream, in vertical_resolution);
                writeDword(fileStream, in colors_used);
                writeDword(fileStream, in colors_required);

                // Adding palley for colors!
                long pallet_color_black = 0x00000000;
                long pallet_color_white = 0xFFFFFFFF;
                writeDword(fileStream, in pallet_color_black);
                writeDword(fileStream, in pallet_color_white);

                int[] row = new int[width];
                byte[] bytes = new byte[row_size_bytes];

                // Each row overwrites only the first width_bytes entries, so these padding bytes
                // remain zero for every row.
                if (padding_bytes > 0)
                {
                    for (int p = 0; p < padding_bytes; p++)
                    {
                        bytes[width_bytes + p] = 0;
                    }
                }

                // Rows are written bottom row first, since a positive-height BMP is read as
                // bottom-up, so the file keeps the orientation of the source.
                for (int y = 0; y < info.Height; y++)
                {
                    bmp.GetPixels(row, 0, width, 0, height - 1 - y, width, 1);

                    // Pixels are shifted in from the right, so after eight pixels the leftmost one
                    // ends up in the byte's highest bit.
                    var mask = 0x00000000;
                    var pos = 0;
                    for (int x = 0; x < width; x++)
                    {
                        var b = (Byte)(row[x] & 0xff); //B
                        var g = (Byte)((row[x] >> 8) & 0xff); //G
                        var r = (Byte)((row[x] >> 16) & 0xff); //R

                        mask <<= 1;


                        // The weights sum to 10000, so this sets the bit when the weighted
                        // brightness exceeds 178.5 of 255: grey 200 gives 2,000,000 and is white,
                        // grey 128 gives 1,280,000 and is black, and pure red gives 542,130 and is
                        // black.
                        if (r * 2126 + g * 7152 + b * 722 > 1785000)
                        {
                            mask |= 0x00000001;
                        }

                        if (x == width - 1 || ((x + 1) % 8) == 0)
                        {
                            // A final partial byte is left-aligned: for width 10, pixels 8 and 9
                            // sit in the low two bits and the shift by 6 moves them to bits 7 and
                            // 6.
                            if (x == width - 1 && padding_x > 0)
                            {
                                mask <<= padding_x;
                            }
                            bytes[pos++] = (byte)(mask & 0xff);
                            // A byte is emitted after at most eight shifts, and any bits above the
                            // low eight are only logged, never written.
                            if ((mask & 0xffffff00) != 0)
                            {
                                PLog.V($"[PrintJob] Overflow Pixel[{y}][{pos}]={Convert.ToString(mask, 2)}");
                            }
                            mask = 0x00000000;
                        }
                    }
                    fileStream.Write(bytes);
                }
                fileStream.Flush();
            }
            finally
            {
                fileStream.Close();
            }

        }

        void writeLong(FileStream p0, in long value) => writeDword(p0, in value);

        /// <summary>
        /// Writes the low four bytes of value in little-endian order, as BMP fields require; higher
        /// bits are discarded.
        /// </summary>
        void writeDword(FileStream p0, in long value)
        {
            byte[] array = new byte[4];
            array[0] = (byte)(value & 0xff);
            array[1] = (byte)((value >> 8) & 0xff);
            array[2] = (byte)((value >> 16) & 0xff);
            array[3] = (byte)((value >> 24) & 0xff);
            p0.Write(array);
        }

        /// <summary>
        /// Writes the two bytes of value in little-endian order.
        /// </summary>
        void writeWord(FileStream p0, in short value)
        {
            byte[] array = new byte[2];
            array[0] = (byte)(value & 0xff);
            array[1] = (byte)((value >> 8) & 0xff);
            p0.Write(array);
        }
    }
}
