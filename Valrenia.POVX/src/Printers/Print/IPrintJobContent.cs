namespace Valrenia.POVX.Printers.Print
{
    /// <summary>
    /// Print Job abstraction
    /// </summary>
    public interface IPrintJobContent
    {
        /// <summary>
        /// Gets the print job ID.
        /// </summary>
        PrintJobID Id { get; }

        /// <summary>
        /// Gets the print job config.
        /// </summary>
        PrintConfig Config { get; }
    }
}
