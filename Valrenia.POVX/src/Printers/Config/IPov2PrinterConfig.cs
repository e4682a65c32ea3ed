namespace Valrenia.POVX.Printers.Config
{
    /// <summary>
    /// POV 2 printer config; Language is a string chosen from option values, not a LanguageEnum.
    /// </summary>
    public interface IPov2PrinterConfig : IConfiguration
    {
        /// <summary>
        /// Gets the language configurable.
        /// </summary>
        IConfigurableValue<string, IOptionsRestriction<string>> Language { get; }
    }
}
