namespace Valrenia.POVX.Printers.Status
{
    /// <summary>
    /// Handles a unified status of a printer. May identify itself as a real status or a simulation.
    /// </summary>
    public interface IStatus
    {
        /// <summary>
        /// Gets the root status node. A status can be seen as a tree structure and traversed.
        /// </summary>
        IStatusMap Root { get; }

        /// <summary>
        /// Sets the notification flag to a status entry.
        /// </summary>
        /// <param name="id">The status id.</param>
        /// <param name="notify">
        /// Node is required periodically, false if updated if it
        /// changes exclusively.
        /// </param>
        /// <returns>True, if the notify attribute could be set.</returns>
        bool SetNotify(string id, bool notify);

        /// <summary>
        /// Requests the node to update its content.
        /// </summary>
        /// <param name="id">The status id.</param>
        /// <returns>True, if the update could be triggered.</returns>
        bool RequestUpdate(string id);

        /// <summary>
        /// Cancels the status update.
        /// </summary>
        /// <param name="id">The status id.</param>
        /// <returns>True, if the update could be canceled.</returns>
        bool CancelUpdate(string id);
    }
}
