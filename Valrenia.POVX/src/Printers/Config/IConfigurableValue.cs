namespace Valrenia.POVX.Printers.Config
{
    /// <summary>
    /// Defines a configruation value with a restriction.
    /// </summary>
    /// <typeparam name="TValue">The value type.</typeparam>
    /// <typeparam name="TRestriction">The restriction type.</typeparam>
    public interface IConfigurableValue<TValue, TRestriction>
        where TRestriction : IConfigRestriction<TValue>
    {
        /// <summary>
        /// The presentation of the configurable value for UI.
        /// </summary>
        IConfigurablePresentation Presentation { get; }

        /// <summary>
        /// Gets or sets the configured value.
        /// Throws a <see no="RestrictionViolationException"/> if the assigned value is does not fit to the restriction.
        /// </summary>
        TValue Value { get; set; }

        /// <summary>
        /// Gets the restrictions of the value.
        /// </summary>
        TRestriction Restriction { get; }

        /// <summary>
        /// Detects if the value is modified.
        /// </summary>
        bool IsModified { get; }
    }
}
