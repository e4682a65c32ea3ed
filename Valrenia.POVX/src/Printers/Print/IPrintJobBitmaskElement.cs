namespace Valrenia.POVX.Printers.Print
{
    /// <summary>
    /// An element that carries a bitmask.
    /// </summary>
    public interface IPrintJobBitmaskElement : IPrintJobElement
    {
        /// <summary>
        /// Gets the bitmask.
        /// </summary>
        IBitmask Bitmask { get; }
    }
}
