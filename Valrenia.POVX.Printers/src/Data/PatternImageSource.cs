/*
 * Builds synthetic images whose colours are computed on demand from a function of (x, y) instead
 * of being stored. Static factories supply fixed black-and-white test patterns, and GetPixels
 * fills a caller's buffer by calling the same rule once per pixel.
 */
using System;

namespace Valrenia.POVX.Printers.Data
{
    public class PatternImageSource : IRasterImageSource, IDisposable
    {
        private readonly Func<int, int, int> xyToColorRule;

        private const int BLACK = 0x000000;

        private const int WHITE = 0xFFFFFF;

        public int Width { get; }
        public int Height { get; }

        public RasterAccessMode AccessMode => RasterAccessMode.SeqXY;

        public int GetPixel(int x, int y) => xyToColorRule(x, y);

        public PatternImageSource(int width, int height, Func<int, int, int> xyToColorRule)
        {
            Width = width;
            Height = height;
            this.xyToColorRule = xyToColorRule;
        }

        /// <summary>
        /// Writes row-major from offset and needs width*height free slots: startX=2, startY=1,
        /// width=3, height=2 writes (2,1),(3,1),(4,1),(2,2),(3,2),(4,2) into offset..offset+5.
        /// Coordinates are not checked against Width or Height and are passed straight to the rule,
        /// and the result is always true.
        /// </summary>
        public bool GetPixels(Int32[] pixels, int offset, int startX, int startY, int width, int height)
        {
            var writeIndex = offset;
            var endX = startX + width;
            var endY = startY + height;
            for (var y = startY; y < endY; y++)
            {
                for (var x = startX; x < endX; x++)
                {
                    pixels[writeIndex++] = GetPixel(x, y);
                }
            }

            return true;
        }

        public void Dispose()
        {
        }

        public static PatternImageSource BlackFill(int width, int height)
            => new PatternImageSource(width, height, (x, y) => BLACK);

        /// <summary>
        /// Only row 0 and the last row (y = height-1) are black, and every row between them is
        /// white.
        /// </summary>
        public static PatternImageSource TopBottomEdges(int width, int height)
            => new PatternImageSource(width, height, (x, y) => y == 0 || y + 1 == height ? BLACK : WHITE);

        public static PatternImageSource LeftRightEdges(int width, int height)
            => new PatternImageSource(width, height, (x, y) => x == 0 || x + 1 == width ? BLACK : WHITE);

        /// <summary>
        /// The parity of x+y alternates single pixels: (0,0) is black, (1,0) is white and (1,1) is
        /// black.
        /// </summary>
        public static PatternImageSource Checkers1x1(int width, int height)
            => new PatternImageSource(width, height, (x, y) => (x + y) % 2 == 0 ? BLACK : WHITE);

        /// <summary>
        /// A pixel is white only when x and y fall in different halves of their 2*cellSize period
        /// and it lies inside the border band. With cellSize=2, (1,3) has 1&lt;2 true and 3&lt;2
        /// false, so it is white. A border-wide frame on every side stays black.
        /// </summary>
        public static PatternImageSource CheckersWithBorder(int width, int height, int cellSize = 1, int border = 1)
        {
            var step = cellSize * 2;
            var maxX = width - border;
            var maxY = height - border;
            return new PatternImageSource(width, height, (x, y) =>
                (x % step < cellSize) != (y % step < cellSize) && x >= border && y >= border && x < maxX && y < maxY
                    ? WHITE
                    : BLACK);
        }
    }
}
