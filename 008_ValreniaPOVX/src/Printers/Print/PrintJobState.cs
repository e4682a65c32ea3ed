namespace Valrenia.POVX.Printers.Print
{
    /// <summary>
    /// Enumeration for all known status of a print job.
    /// </summary>
    public enum PrintJobState
    {
        /// <summary>
        /// States are ordered: setup states first, then printer states, then the final states.
        /// </summary>
        None,
        Created,
        Configured,
        
        // printer significant states start here
        Processing,
        Processed,
        Ready,
        Started,
        
        /// <summary>
        /// Completed, Error, Canceled and Failed come last as outcomes.
        /// </summary>
        Completed,
        Error,
        Canceled,
        Failed
    }
}
