using System;

namespace Valrenia.POVX.Printers
{
    /// Provides additional metadata for configuration value. Use metadata to represent
    /// configuration value to a user in a meaningful way.
    public interface IConfigFormat
    {
        /// <returns>the common value type.</returns>
        ValueType GetValueType();

        /// <returns>the maximum number of characters for a configuration field. In other
        /// words, this is the maximum length of configuration strings. Available on
        /// strings only.</returns>
        int GetMaxLength();

        /// <summary>
        /// Whether a string field can span more than one line.
        /// </summary>
        bool IsMultiLine { get; }

        /// Gets the allowed range of numbers with some optional step between numbers.
        /// <para>A null value means an open range in the corresponding direction. Available
        /// on numbers only.</para>
        /// <para>The minimum value allowed.</para>
        /// <para>The maximum value allowed.</para>
        /// <para>The minimum step between numbers in the specified range.</para>
        void GetNumberRange(out decimal min, out decimal max, out decimal step);


        /// Gets the list of values allowed
        /// <returns>list of strings</returns>
        string[] GetOptions();
    }
}
