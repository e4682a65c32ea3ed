namespace Valrenia.POVX.Printers.Config
{
    /// <summary>
    /// A restriction supplies a default and checks values; Fits reports and ThrowIfViolates throws
    /// for the same rule.
    /// </summary>
    public interface IConfigRestriction<T>
    {
        /// <summary>
        /// Gives the default value.
        /// </summary>
        T Default { get; }

        /// <summary>
        /// Checks if the value fits into the restriction.
        /// </summary>
        /// <param name="value">The value to be checked.</param>
        /// <returns>True, if the value is fitting. Otherwise False.</returns>
        bool Fits(T value);

        /// <summary>
        /// Checks if the value does violate the restriction.
        /// </summary>
        /// <param name="value">The value to be checked.</param>
        /// <exception cref="RestrictionViolationException">Thrown is the value violates the restrictions.</exception>
        void ThrowIfViolates(T value);
    }
}
