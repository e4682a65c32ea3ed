/*
 * Adapts an IBitmap to the raster image source interface by forwarding size and pixel reads to it,
 * passing only the access mode to the base class. Disposing the source disposes the wrapped
 * bitmap, so the source owns it.
 */
using Valrenia.POVX.Printers.Print;

namespace Valrenia.POVX.Printers.Data
{
    public class BitmapImageSource : RasterImageSource
    {
        private readonly IBitmap bitmap;

        public BitmapImageSource(IBitmap bitmap, RasterAccessMode accessMode) : base(accessMode)
        {
            this.bitmap = bitmap;
        }

        public override int Width => bitmap.Width;
        public override int Height => bitmap.Height;

        public override int GetPixel(int x, int y)
        {
            return bitmap.GetPixel(x, y);
        }

        public override bool GetPixels(int[] pixels, int offset, int x, int y, int width, int height)
        {
            return bitmap.GetPixels(pixels, offset, x, y, width, height);
        }

        public override void Dispose()
        {
             bitmap.Dispose();
        }

    }
}
