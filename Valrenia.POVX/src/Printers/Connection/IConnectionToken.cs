namespace Valrenia.POVX.Printers.Connection
{
    /// <summary>
    /// Wrapper to identify a connection holder. A token stays immutable until it's released.
    /// </summary>
    public interface IConnectionToken
    {
        /// <summary>
        /// Identifies the holder, and must stay unchanged while registered so ReleaseConnection can
        /// match it.
        /// </summary>
        string Token { get; }

        /// <summary>
        /// The object that created the token.
        /// </summary>
        object Creator { get; }
    }    
}
