namespace Valrenia.POVX.Printers.Config
{
    /// <summary>
    /// UI-facing labels for a configurable value, kept apart from the value and its restriction.
    /// </summary>
    public interface IConfigurablePresentation
    {
        /// <summary>
        /// The display name of the configurable value.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The display unit of the configurable value.
        /// </summary>
        string Unit { get; }
    }
}
