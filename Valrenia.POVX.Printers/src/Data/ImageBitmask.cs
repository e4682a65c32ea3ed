/*
 * Holds a packed bitmask with its size and the row range that has content. Unless it is flagged as
 * a pattern, the array must hold exactly width * height / 8 bytes, and a content bound of -1 falls
 * back to the first or last row.
 */
using System;
using Valrenia.POVX.Printers.Data;
using Valrenia.POVX.Printers.Print;

namespace Valrenia.POVX.Printers.Data
{
    public class ImageBitmask : IBitmask
    {
        public int Width { get; }
        public int Height { get; }
        public byte[] Bitmask { get; }

        public bool IsPattern { get; }

        public int ContentStart { get; }
        public int ContentEnd { get; }

        public ImageBitmask(byte[] bitmask, int width, int height, int contentStart = -1, int contentEnd = -1, bool isPattern = false)
        {
            if(!isPattern && bitmask.Length != width * height / 8 )
                throw new ArgumentException($"Incorrect bitmask array size: {width}x{height}=>{bitmask.Length}");

            Bitmask = bitmask;
            Width = width;
            Height = height;
            IsPattern = isPattern;

            ContentStart = contentStart != -1 ? contentStart : 0;
            ContentEnd = contentEnd != -1 ? contentEnd : height - 1;
        }
    }
}
