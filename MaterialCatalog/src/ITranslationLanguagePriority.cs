namespace MaterialCatalog
{
    /// <summary>
    /// For the use cases of catalog database translations,
    /// we need to decide which translation to use...
    /// This is important for fields such as these:
    /// resistance_name__t9n
    /// resistance_description__t9n
    /// resistance_note__t9n
    /// catalog_property_name__t9n
    /// catalog_property_description__t9n
    /// resistance_level_name__t9n
    /// resistance_level_description__t9n
    /// </summary>
    public interface ITranslationLanguagePriority
    {
        /// <summary>
        /// returns a 5-letter language code, for example "de_DE", or "en_US",
        /// which is the primary language used in the apps
        /// </summary>
        string PrimaryLanguageCode();

        /// <summary>
        /// returns a 5-letter language code, for example "de_DE", or "en_US",
        /// which is the secondary language used in case the important information
        /// from the database is not available in the primary language
        /// </summary>
        string SecondaryLanguageCode();
        
        /// <summary>
        /// returns a 5-letter language code, for example "de_DE", or "en_US",
        /// which is a backup if neither primary or secondary languages are available
        /// </summary>
        string FallbackLanguageCode();

    }

}
