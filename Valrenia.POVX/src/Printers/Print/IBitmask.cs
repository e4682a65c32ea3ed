namespace Valrenia.POVX.Printers.Print
{
    /// <summary>
    /// Raw bitmask bytes. Content lies between ContentStart and ContentEnd, so the bytes before and
    /// after are preamble and postamble.
    /// </summary>
    public interface IBitmask
    {
        /// <summary>
        /// Gets the width of the bitmask.
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Gets the height of the bitmask.
        /// </summary>
        int Height { get; }

        /// <summary>
        /// Gets the bitmask as byte array.
        /// </summary>
        byte[] Bitmask { get; }

        /// <summary>
        /// Gets a flag indicating whether the bitmask element is indicating a pattern or an bitmask of real colors.
        /// </summary>
        bool IsPattern { get; }

        /// <summary>
        /// Gets the preamble end in the bitmask.
        /// </summary>
        int ContentStart { get; }

        /// <summary>
        /// Gets the postamble start in the bitmask.
        /// </summary>
        int ContentEnd { get; }
    }
}
