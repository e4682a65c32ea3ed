using System;

namespace Valrenia.POVX.Printers.Status
{
    /// <summary>
    /// Defines the value handle for <see cref="IStatus" /> entries.
    /// </summary>
    public interface IStatusValue
    {
        /// <summary>
        /// Gets the <see cref="Type"/> of the value.
        /// </summary>
        Type ValueType { get; }

        /// <summary>
        /// Gives access to the value.
        /// </summary>
        object Value { get; }
    }

    /// <summary>
    /// Typed view of a status value.
    /// </summary>
    public interface IStatusValue<T> : IStatusValue
    {
        /// <summary>
        /// Hides the object Value, so the typed value needs no cast.
        /// </summary>
        new T Value { get; }
    }
}
