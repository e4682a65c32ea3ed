using System;

namespace Valrenia.POVX.Printers.Data
{
    /// <summary>
    /// Disposable image source; the reader must honour AccessMode when choosing between GetPixel
    /// and GetPixels.
    /// </summary>
    public interface IRasterImageSource : IDisposable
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
        /// Gets the image ready access mode.
        /// </summary>
        RasterAccessMode AccessMode { get; }

        /// <summary>
        /// Gets a pixel from the image.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <returns>The pixel value.</returns>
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
        /// <returns>True, if the read was succesful.</returns>
        bool GetPixels(int[] pixels, int offset, int x, int y, int width, int height);
    }
}
