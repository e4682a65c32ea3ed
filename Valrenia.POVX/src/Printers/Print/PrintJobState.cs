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
        Failed,

        EMPTY = None,
        Idle = None,
        WAITING_PAGES = Created,
        PROCESSING = Processing,
        SENDING_WAITING = Processed,
        WAITING_SPOOL = Ready,
        ReadyToSend = Ready,
        SENDING = Started,
        Sending = Started,
        COMPLETED = Completed,
        Done = Completed,
        ERROR = Error,
        ERROR_CANCELED = Canceled
    }
}
