namespace Valrenia.POVX.Printers.Data
{
    /// <summary>
    /// Describes how the pixels of a raster image can be read.
    /// </summary>
    public enum RasterAccessMode
    {
        /// <summary>
        /// Any pixel may be read in any order.
        /// </summary>
        Random,
        /// <summary>
        /// Read row by row.
        /// </summary>
        ByRows,
        /// <summary>
        /// Read column by column.
        /// </summary>
        ByColumns,
        /// <summary>
        /// Read sequentially along X, then Y: row by row.
        /// </summary>
        SeqXY = ByRows
    }
}
