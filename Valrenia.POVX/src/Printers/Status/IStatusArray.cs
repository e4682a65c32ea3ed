using System;
using System.Collections.Generic;

namespace Valrenia.POVX.Printers.Status
{
    /// <summary>
    /// Definies an status array. Is equalible to a <see cref="IStatusMap" />, but does not give a full property
    /// address.
    /// </summary>
    public interface IStatusArray : IStatusNode
    {
        /// <summary>
        /// Gets the read only list of items of this array.
        /// </summary>
        IReadOnlyList<IStatusNode> Items { get; }

        /// <summary>
        /// Triggered when the array changes. Sends added or removed StatusNodes.
        /// </summary>
        event EventHandler<ArrayChangedEventArgs> ArrayUpdated;
    }
}
