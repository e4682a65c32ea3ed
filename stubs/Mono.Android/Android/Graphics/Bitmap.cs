// Stands in for Android.Graphics.Bitmap of Mono.Android: ARGB pixels in an int[], PNG encoding through StbImageWriteSharp.
using System;
using System.IO;
using StbImageWriteSharp;

namespace Android.Graphics
{
    public sealed partial class Bitmap : Java.Lang.Object
    {
        private int[] pixels;

        private Bitmap(int width, int height, Config config, int[] pixels)
        {
            Width = width;
            Height = height;
            BitmapConfig = config;
            this.pixels = pixels;
        }

        public int Width { get; }

        public int Height { get; }

        public Config BitmapConfig { get; }

        public Config GetConfig()
        {
            return BitmapConfig;
        }

        /// <summary>
        /// A new bitmap is transparent black.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("width and height must be > 0");
            }
            return new Bitmap(width, height, config, new int[width * height]);
        }

        /// <summary>
        /// colors holds the pixels row after row.
        /// </summary>
        public static Bitmap CreateBitmap(int[] colors, int width, int height, Config config)
        {
            var bitmap = CreateBitmap(width, height, config);
            Array.Copy(colors, bitmap.pixels, width * height);
            return bitmap;
        }

        /// <summary>
        /// Scales by taking the nearest source pixel.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            // filter is ignored, so this always takes the nearest pixel. Android filters
            // bilinearly when filter is true.
            var bitmap = CreateBitmap(dstWidth, dstHeight, src.BitmapConfig);
            for (int y = 0; y < dstHeight; y++)
            {
                int sy = (int)((long)y * src.Height / dstHeight);
                for (int x = 0; x < dstWidth; x++)
                {
                    int sx = (int)((long)x * src.Width / dstWidth);
                    bitmap.pixels[y * dstWidth + x] = src.Pixels[sy * src.Width + sx];
                }
            }
            return bitmap;
        }

        internal int[] Pixels => pixels ?? throw new InvalidOperationException("Can't call on a recycled bitmap");

        public int GetPixel(int x, int y)
        {
            CheckPoint(x, y);
            return Pixels[y * Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            CheckPoint(x, y);
            Pixels[y * Width + x] = color.ToArgb();
        }

        public void GetPixels(int[] target, int offset, int stride, int x, int y, int width, int height)
        {
            if (x < 0 || y < 0 || x + width > Width || y + height > Height)
            {
                throw new ArgumentException("rectangle outside the bitmap");
            }
            // Android throws IllegalArgumentException when the absolute stride is less than width.
            // This loop does not check it.
            for (int row = 0; row < height; row++)
            {
                Array.Copy(Pixels, (y + row) * Width + x, target, offset + row * stride, width);
            }
        }

        /// <summary>
        /// Writes the bitmap as PNG; the quality does not matter for PNG.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var rgba = new byte[Width * Height * 4];
            var source = Pixels;
            for (int i = 0; i < source.Length; i++)
            {
                int c = source[i];
                rgba[i * 4] = (byte)(c >> 16);
                rgba[i * 4 + 1] = (byte)(c >> 8);
                rgba[i * 4 + 2] = (byte)c;
                rgba[i * 4 + 3] = (byte)(c >> 24);
            }
            new ImageWriter().WritePng(rgba, Width, Height, ColorComponents.RedGreenBlueAlpha, stream);
            return true;
        }

        public void Recycle()
        {
            pixels = null;
        }

        private void CheckPoint(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
            {
                throw new ArgumentException($"x ({x}) and y ({y}) must be inside {Width}x{Height}");
            }
        }

        public sealed partial class Config : Java.Lang.Object
        {
            private readonly string name;

            private Config(string name)
            {
                this.name = name;
            }

            public static Config Argb8888 { get; } = new Config("ARGB_8888");

            /// <summary>
            /// Opaque, 5 bits of red and blue and 6 of green.
            /// </summary>
            public static Config Rgb565 { get; } = new Config("RGB_565");

            public override string ToString()
            {
                return name;
            }
        }

        public sealed partial class CompressFormat : Java.Lang.Object
        {
            private readonly string name;

            private CompressFormat(string name)
            {
                this.name = name;
            }

            public static CompressFormat Png { get; } = new CompressFormat("PNG");

            public override string ToString()
            {
                return name;
            }
        }
    }

    public partial struct AndroidBitmapInfo
    {
        public uint Width;
        public uint Height;
        public uint Stride;
    }

    public static partial class AndroidBitmap
    {
        public static AndroidBitmapInfo GetBitmapInfo(this Bitmap bitmap)
        {
            return new AndroidBitmapInfo { Width = (uint)bitmap.Width, Height = (uint)bitmap.Height, Stride = (uint)bitmap.Width * 4 };
        }
    }
}
