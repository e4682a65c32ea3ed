using System.Globalization;
using MaterialCatalog;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// The catalog's texts in the device's language, then in English, then in German (the
    /// catalog's own language).
    /// </summary>
    public class TranslationLanguagePriority : ITranslationLanguagePriority
    {
        public const string English = "en_US";
        public const string German = "de_DE";

        /// <summary>
        /// The device's language as a five-letter code such as "de_DE". A language without a
        /// region takes its usual region; no language at all gives English.
        /// </summary>
        public static string CurrentLocale()
        {
            var culture = CultureInfo.CurrentUICulture;
            if (string.IsNullOrEmpty(culture.Name))
            {
                return English;
            }

            if (culture.IsNeutralCulture)
            {
                try
                {
                    culture = CultureInfo.CreateSpecificCulture(culture.Name);
                }
                catch (CultureNotFoundException)
                {
                    return English;
                }
            }

            return string.IsNullOrEmpty(culture.Name) ? English : culture.Name.Replace('-', '_');
        }

        public string PrimaryLanguageCode() => CurrentLocale();

        public string SecondaryLanguageCode() => English;

        public string FallbackLanguageCode() => German;
    }
}
