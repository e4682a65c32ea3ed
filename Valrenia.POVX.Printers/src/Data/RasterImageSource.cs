/*
 * Abstract base for raster sources that fixes the access mode at construction and leaves size,
 * pixel reads and disposal to subclasses. Its static helpers wrap a bitmap in a BitmapImageSource
 * with sequential XY access. The lazy variant delays building that bitmap until its first read.
 */
using System;
using Valrenia.POVX.Printers.Print;

namespace Valrenia.POVX.Printers.Data
{
    public abstract class RasterImageSource : IRasterImageSource, IDisposable
    {
        public abstract int Width { get; }
        public abstract int Height { get; }
        public RasterAccessMode AccessMode { get; }

        protected RasterImageSource(RasterAccessMode accessMode)
        {
            AccessMode = accessMode;
        }

        public abstract int GetPixel(int x, int y);
        public abstract bool GetPixels(int[] pixels, int offset, int x, int y, int width, int height);

        public static IRasterImageSource FromAbstractBitmap(AbstractBitmap bitmap)
            => new BitmapImageSource(bitmap, RasterAccessMode.SeqXY);

        public static IRasterImageSource FromBitmap(IBitmap bitmap)
            => new BitmapImageSource(bitmap, RasterAccessMode.SeqXY);

        /// <summary>
        /// The factory runs at most once, on the first size or pixel read. Lazy's default
        /// ExecutionAndPublication mode means only one thread runs it.
        /// </summary>
        public static IRasterImageSource LazyFromBitmapFactory(Func<IBitmap> bitmapFactory)
            => new BitmapImageSource(new LazyBitmap(new Lazy<IBitmap>(bitmapFactory)), RasterAccessMode.SeqXY);

        public abstract void Dispose();
    }
}
