// Stands in for Android.Graphics.BitmapFactory of Mono.Android: decodes PNG (and JPEG, BMP) bytes through StbImageSharp.
using System;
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
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = (image.Data[i * 4 + 3] << 24) | (image.Data[i * 4] << 16) | (image.Data[i * 4 + 1] << 8) | image.Data[i * 4 + 2];
            }
            return Bitmap.CreateBitmap(pixels, image.Width, image.Height, opts?.InPreferredConfig ?? Bitmap.Config.Argb8888);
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
