namespace Valrenia.POVX.Printers.Config
{
    /// <summary>
    /// Describes the restriction of a int or float element in the printer config, which has a minimum and maximum value.
    /// </summary>
    /// <typeparam name="T">The restricted type.</typeparam>
    public interface IRangedRestriction<T> : IConfigRestriction<T>
        where T : struct
    {
        /// <summary>
        /// The mimimal value.
        /// </summary>
        T Min { get; }

        /// <summary>
        /// The maximal value.
        /// </summary>
        T Max { get; }

        /// <summary>
        /// The increment.
        /// </summary>
        T Step { get; }
    }
}
