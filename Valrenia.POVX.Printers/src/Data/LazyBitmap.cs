/*
 * Defers building a bitmap until any member is first read, then forwards every width, height and
 * pixel read to that single instance.
 */
using System;
using Valrenia.POVX.Printers.Print;

namespace Valrenia.POVX.Printers.Data
{
    public sealed class LazyBitmap : IBitmap, IDisposable
    {
        private readonly Lazy<IBitmap> bitmap;

        public LazyBitmap(Lazy<IBitmap> bitmap)
        {
            this.bitmap = bitmap;
        }

        public int Width => bitmap.Value.Width;

        public int Height => bitmap.Value.Height;

        public int GetPixel(int x, int y) => bitmap.Value.GetPixel(x, y);

        public bool GetPixels(int[] pixels, int offset, int x, int y, int width, int height)
            => bitmap.Value.GetPixels(pixels, offset, x, y, width, height);

        public void Dispose()
        {
            // Disposing checks IsValueCreated first so that it never runs the factory. A created
            // bitmap must implement IDisposable, or the cast throws.
            if (bitmap.IsValueCreated) ((IDisposable)bitmap.Value).Dispose();
        }
    }
}
