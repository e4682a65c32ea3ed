// Stands in for the Thermomark native conversion library (the .so behind ThermomarkDriverDroid's native methods).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ThermomarkNative
{
    /// <summary>
    /// Page bitmaps become raster files (one or more 1-bit pages with their options), rasters
    /// become print files. Every call returns 0 on success and a non-zero code on failure, and
    /// appends what it did to its log file when it is given one.
    /// </summary>
    public static class ThermomarkConverter
    {
        public const int OK = 0;
        public const int ERR_INPUT = 1;
        public const int ERR_FORMAT = 2;

        private static readonly byte[] RasterMagic = Encoding.ASCII.GetBytes("TRAS");

        /// <summary>
        /// Reads an uncompressed 1-bit BMP; a dot is printed where the palette colour is dark.
        /// </summary>
        public static int ImageToRasterBitmapFile(int model, string jobId, string pageName, string bitmapFilePath,
            int copies, string aparams, string outputFile, string logFile)
        {
            try
            {
                if (bitmapFilePath == null || !File.Exists(bitmapFilePath))
                {
                    Log(logFile, $"ImageToRasterBitmapFile {jobId}/{pageName}: no bitmap at {bitmapFilePath}");
                    return ERR_INPUT;
                }

                var bmp = File.ReadAllBytes(bitmapFilePath);
                if (bmp.Length < 62 || bmp[0] != 'B' || bmp[1] != 'M' || BitConverter.ToInt16(bmp, 28) != 1)
                {
                    Log(logFile, $"ImageToRasterBitmapFile {jobId}/{pageName}: not a 1-bit bitmap");
                    return ERR_FORMAT;
                }

                int dataOffset = BitConverter.ToInt32(bmp, 10);
                int headerSize = BitConverter.ToInt32(bmp, 14);
                int width = BitConverter.ToInt32(bmp, 18);
                int height = BitConverter.ToInt32(bmp, 22);
                bool bottomUp = height > 0;
                height = Math.Abs(height);
                int rowSize = (width + 31) / 32 * 4;
                int paletteOffset = 14 + headerSize;
                bool dark0 = IsDark(bmp, paletteOffset);
                bool dark1 = IsDark(bmp, paletteOffset + 4);

                var page = new RasterPage(width, height, copies, aparams);
                for (int y = 0; y < height; y++)
                {
                    int src = dataOffset + (bottomUp ? height - 1 - y : y) * rowSize;
                    for (int x = 0; x < width; x++)
                    {
                        bool bit = (bmp[src + x / 8] & (0x80 >> (x % 8))) != 0;
                        page.Set(x, y, bit ? dark1 : dark0);
                    }
                }

                WriteRaster(outputFile, new List<RasterPage> { page });
                Log(logFile, $"ImageToRasterBitmapFile {jobId}/{pageName}: model {model}, {width}x{height}, copies {copies}, options {aparams}");
                return OK;
            }
            catch (Exception e)
            {
                Log(logFile, $"ImageToRasterBitmapFile {jobId}/{pageName}: {e.Message}");
                return ERR_FORMAT;
            }
        }

        /// <summary>
        /// Reads RGBA_8888 pixels (R first) row by row; a dot is printed where the pixel is dark
        /// and not transparent.
        /// </summary>
        public static int ImageToRasterBitmapRgba8888(int model, string jobId, string pageName, nint pixels,
            int width, int height, int stride, int copies, string aparams, string outputFile, string logFile)
        {
            if (pixels == 0)
            {
                Log(logFile, $"ImageToRasterBitmapRgba8888 {jobId}/{pageName}: no pixels");
                return ERR_INPUT;
            }

            var data = new byte[stride * height];
            Marshal.Copy(pixels, data, 0, data.Length);
            var page = new RasterPage(width, height, copies, aparams);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = y * stride + x * 4;
                    page.Set(x, y, data[i + 3] >= 128 && Luma(data[i], data[i + 1], data[i + 2]) < 128);
                }
            }

            WriteRaster(outputFile, new List<RasterPage> { page });
            Log(logFile, $"ImageToRasterBitmapRgba8888 {jobId}/{pageName}: model {model}, {width}x{height}, copies {copies}, options {aparams}");
            return OK;
        }

        /// <summary>
        /// Writes the pages of all inputs, in the given order, into one raster file.
        /// </summary>
        public static int MergeRasters(IList<string> inputFiles, string outputFile)
        {
            var pages = new List<RasterPage>();
            foreach (var input in inputFiles)
            {
                var read = ReadRaster(input);
                if (read == null)
                {
                    return ERR_INPUT;
                }
                pages.AddRange(read);
            }

            WriteRaster(outputFile, pages);
            return OK;
        }

        /// <summary>
        /// Print file: a text job header with the options, one IMAGE block per raster page (bit
        /// rows follow the line), then the print command with the copies.
        /// </summary>
        public static int RasterToCab(int model, string jobId, string pageName, string inputFile, int copies,
            string aparams, string outputFile, string logFile)
        {
            return RasterToPrintFile("CAB", model, jobId, pageName, inputFile, copies, aparams, outputFile, logFile);
        }

        public static int RasterToM14(int model, string jobId, string pageName, string inputFile, string aparams,
            string outputFile, string logFile)
        {
            return RasterToPrintFile("M14", model, jobId, pageName, inputFile, 1, aparams, outputFile, logFile);
        }

        private static int RasterToPrintFile(string language, int model, string jobId, string pageName, string inputFile,
            int copies, string aparams, string outputFile, string logFile)
        {
            var pages = ReadRaster(inputFile);
            if (pages == null)
            {
                Log(logFile, $"RasterTo{language} {jobId}/{pageName}: no raster at {inputFile}");
                return ERR_INPUT;
            }

            using (var output = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
            {
                WriteLine(output, $"JOB {language} {model} {jobId} {pageName}");
                WriteLine(output, $"OPTIONS {aparams?.Replace("\r\n", "\\n")}");
                for (int i = 0; i < pages.Count; i++)
                {
                    var p = pages[i];
                    WriteLine(output, $"IMAGE {i + 1} {p.Width} {p.Height} {p.RowBytes}");
                    output.Write(p.Bits);
                    WriteLine(output, "");
                }
                WriteLine(output, $"PRINT {copies}");
            }

            Log(logFile, $"RasterTo{language} {jobId}/{pageName}: {pages.Count} page(s), copies {copies}");
            return OK;
        }

        private static bool IsDark(byte[] bmp, int paletteEntry)
        {
            // Palette entries are stored B, G, R, reserved.
            return Luma(bmp[paletteEntry + 2], bmp[paletteEntry + 1], bmp[paletteEntry]) < 128;
        }

        private static int Luma(byte r, byte g, byte b)
        {
            return (r * 2126 + g * 7152 + b * 722) / 10000;
        }

        private static void WriteLine(Stream output, string line)
        {
            output.Write(Encoding.UTF8.GetBytes(line + "\n"));
        }

        private static void Log(string logFile, string line)
        {
            if (logFile != null)
            {
                File.AppendAllText(logFile, line + Environment.NewLine);
            }
        }

        private static void WriteRaster(string outputFile, List<RasterPage> pages)
        {
            using var writer = new BinaryWriter(new FileStream(outputFile, FileMode.Create, FileAccess.Write));
            writer.Write(RasterMagic);
            writer.Write(pages.Count);
            foreach (var p in pages)
            {
                writer.Write(p.Width);
                writer.Write(p.Height);
                writer.Write(p.Copies);
                writer.Write(p.Options ?? "");
                writer.Write(p.Bits);
            }
        }

        /// <summary>
        /// Null when the file is missing or is not a raster file.
        /// </summary>
        private static List<RasterPage> ReadRaster(string inputFile)
        {
            if (inputFile == null || !File.Exists(inputFile))
            {
                return null;
            }

            using var reader = new BinaryReader(File.OpenRead(inputFile));
            var magic = reader.ReadBytes(RasterMagic.Length);
            if (magic.Length != RasterMagic.Length || Encoding.ASCII.GetString(magic) != "TRAS")
            {
                return null;
            }

            int count = reader.ReadInt32();
            var pages = new List<RasterPage>(count);
            for (int i = 0; i < count; i++)
            {
                var page = new RasterPage(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadString());
                reader.Read(page.Bits, 0, page.Bits.Length);
                pages.Add(page);
            }
            return pages;
        }

        /// <summary>
        /// One page of dots, eight to a byte, the leftmost dot in the high bit.
        /// </summary>
        private sealed class RasterPage
        {
            public RasterPage(int width, int height, int copies, string options)
            {
                Width = width;
                Height = height;
                Copies = copies;
                Options = options;
                RowBytes = (width + 7) / 8;
                Bits = new byte[RowBytes * height];
            }

            public int Width { get; }
            public int Height { get; }
            public int Copies { get; }
            public string Options { get; }
            public int RowBytes { get; }
            public byte[] Bits { get; }

            public void Set(int x, int y, bool dot)
            {
                if (dot)
                {
                    Bits[y * RowBytes + x / 8] |= (byte)(0x80 >> (x % 8));
                }
            }
        }
    }
}
