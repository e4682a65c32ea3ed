using System;
using System.Collections.Generic;

namespace Valrenia.POVX.Printers.Status
{
    /// <summary>
    /// Definies an nested status map. It's identified at the root as a <see cref="IStatus" /> as it act's as a base for
    /// the status instance. This member is identified as a map.
    /// </summary>
    public interface IStatusMap : IStatusNode
    {
        /// <summary>
        /// The child nodes of this node.
        /// </summary>
        IReadOnlyDictionary<string, IStatusNode> Items { get; }

        /// <summary>
        /// Gets fired when the items of a map node is variying to indicate main addition or removal of child nodes.
        /// </summary>
        event EventHandler<MapUpdatedEventArgs> MapUpdated;
    }
}
