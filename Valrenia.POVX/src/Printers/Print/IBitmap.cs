using System;

namespace Valrenia.POVX.Printers.Print
{
    /// <summary>
    /// Bitmap that holds resources, so dispose it once the pixels have been read. GetPixels fills
    /// the buffer in row order from offset, so it needs offset plus width times height entries. For
    /// example, a 10 by 4 area read at offset 0 needs 40 ints.
    /// </summary>
    public interface IBitmap : IDisposable
    {
        /// <summary>
        /// Gets the width of the bitmap.
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Gets the height of the bitmap.
        /// </summary>
        int Height { get; }

        /// <summary>
        /// Gets a pixel from the image.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <returns></returns>
        int GetPixel(int x, int y);

        /// <summary>
        /// Gets a pixel area from the image.
        /// </summary>
        /// <param name="pixels">Buffer to write into.</param>
        /// <param name="offset">Offset to the first pixel in row-based order.</param>
        /// <param name="x">The x coordinate of the read area.</param>
        /// <param name="y">The y coordinate of the read area.</param>
        /// <param name="width">The width of the read area.</param>
        /// <param name="height">The height of the read area.</param>
        /// <returns></returns>
        bool GetPixels(int[] pixels, int offset, int x, int y, int width, int height);
    }
}
