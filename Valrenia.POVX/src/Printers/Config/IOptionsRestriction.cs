using System.Collections.Generic;

namespace Valrenia.POVX.Printers.Config
{
    /// <summary>
    /// A restriction whose valid values are a fixed list of options.
    /// </summary>
    public interface IOptionsRestriction<T> : IConfigRestriction<T>
    {
        /// <summary>
        /// Gets a list of available options.
        /// </summary>
        IReadOnlyList<T> Options { get; }
    }
}
