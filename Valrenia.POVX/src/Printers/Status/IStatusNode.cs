using System;
using System.Collections.Generic;

namespace Valrenia.POVX.Printers.Status
{
    /// <summary>
    /// Base node of the status tree. A null IsNotifiable means unknown, and a null LastSyncTime
    /// means no sync has happened yet.
    /// </summary>
    public interface IStatusNode
    {
        /// <summary>
        /// Gets the status node id.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the indicator be a notifiable element, if provided (null means unknown).
        /// </summary>
        bool? IsNotifiable { get; }

        /// <summary>
        /// Gets the last sync time or null, if no sync is happened yet.
        /// </summary>
        long? LastSyncTime { get; }

        /// <summary>
        /// Gets a map of readonly properties.
        /// </summary>
        IReadOnlyDictionary<string, IStatusValue> Properties { get; }

        /// <summary>
        /// Fires when the node is removed.
        /// </summary>
        event EventHandler<NodeRemovedEventArgs> NodeRemoved;
    }
}
