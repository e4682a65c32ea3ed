using System;

namespace Valrenia.POVX.Printers.Status
{
    /// <summary>
    /// Is a node in <see cref="IStatusMap"/>.
    /// </summary>
    public interface IStatusField : IStatusNode
    {
        /// <summary>
        /// Gets the read-only value of this status node.
        /// </summary>
        IStatusValue Value { get; }

        /// <summary>
        /// Fires if the field value gets updated.
        /// </summary>
        event EventHandler<FieldUpdatedEventArgs> FieldUpdated;
    }
}
