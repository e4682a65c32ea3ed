// Stands in for Android.Graphics.BitmapFactory of Mono.Android: decodes PNG (and JPEG, BMP) bytes, files, streams and drawable resources through StbImageSharp.
using System;
using System.IO;
using Android.Content.Res;
using AndroidHost.Ui;
using StbImageSharp;

namespace Android.Graphics
{
    public static partial class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            return DecodeByteArray(data, offset, length, null);
        }

        /// <summary>
        /// Returns null when the data is no image it can read, as Android does.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            ImageResult image;
            try
            {
                var bytes = new byte[length];
                Array.Copy(data, offset, bytes, 0, length);
                image = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return null;
            }

            var pixels = new int[image.Width * image.Height];
            var opaque = true;
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = (image.Data[i * 4 + 3] << 24) | (image.Data[i * 4] << 16) | (image.Data[i * 4 + 1] << 8) | image.Data[i * 4 + 2];
                opaque &= image.Data[i * 4 + 3] == 255;
            }
            // RGB_565 is granted only to an image without transparency; its colours lose their low bits.
            var config = opts?.InPreferredConfig == Bitmap.Config.Rgb565 && opaque ? Bitmap.Config.Rgb565 : Bitmap.Config.Argb8888;
            if (config == Bitmap.Config.Rgb565)
            {
                for (int i = 0; i < pixels.Length; i++)
                {
                    int r = (pixels[i] >> 16) & 0xF8, g = (pixels[i] >> 8) & 0xFC, b = pixels[i] & 0xF8;
                    pixels[i] = unchecked((int)0xFF000000) | ((r | (r >> 5)) << 16) | ((g | (g >> 6)) << 8) | (b | (b >> 5));
                }
            }
            return Bitmap.CreateBitmap(pixels, image.Width, image.Height, config);
        }

        public static Bitmap DecodeStream(Stream stream)
        {
            return DecodeStream(stream, null, null);
        }

        public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
        {
            if (stream == null)
            {
                return null;
            }
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                var bytes = buffer.ToArray();
                return DecodeByteArray(bytes, 0, bytes.Length, opts);
            }
        }

        /// <summary>
        /// Null when the file is missing or no image.
        /// </summary>
        public static Bitmap DecodeFile(string pathName)
        {
            return DecodeFile(pathName, null);
        }

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            if (!File.Exists(pathName))
            {
                return null;
            }
            var bytes = File.ReadAllBytes(pathName);
            return DecodeByteArray(bytes, 0, bytes.Length, opts);
        }

        /// <summary>
        /// A bitmap drawable's image file; null for an XML (vector, shape) drawable, as on Android.
        /// </summary>
        public static Bitmap DecodeResource(Resources res, int id)
        {
            var file = ResourceTable.DrawableFile(id);
            return file == null || file.EndsWith(".xml", StringComparison.Ordinal) ? null : DecodeFile(file);
        }

        public partial class Options : Java.Lang.Object
        {
            public Bitmap.Config InPreferredConfig { get; set; }

            public int InDensity { get; set; }

            public int InScreenDensity { get; set; }

            public int InTargetDensity { get; set; }
        }
    }
}
