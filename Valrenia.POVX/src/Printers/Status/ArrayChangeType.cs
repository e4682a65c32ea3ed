namespace Valrenia.POVX.Printers.Status
{
    /// <summary>
    /// Kind of change of a status array.
    /// </summary>
    public enum ArrayChangeType
    {
        /// <summary>
        /// Tells whether a node was added to the array or removed from it.
        /// </summary>
        ADDED,
        REMOVED
    }
}
