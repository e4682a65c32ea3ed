namespace LanroTor.Core.Utils.Constants
{
    /// <summary>
    /// Two-digit language codes as text, "00" to "20". Each entry keeps its leading zero, so the
    /// value is always two characters.
    /// </summary>
    public class LanguageCodeConstant
    {
        /// <summary>
        /// English
        /// </summary>
        public const string LANGUAGE_ENGLISH = "00";

        /// <summary>
        /// Chinese
        /// </summary>
        public const string LANGUAGE_CHINESE = "01";

        /// <summary>
        /// German
        /// </summary>
        public const string LANGUAGE_GERMAN = "02";

        /// <summary>
        /// Finnish
        /// </summary>
        public const string LANGUAGE_FINNISH = "03";

        /// <summary>
        /// France
        /// </summary>
        public const string LANGUAGE_FRENCH = "04";

        /// <summary>
        /// Greek
        /// </summary>
        public const string LANGUAGE_GREEK = "05";

        /// <summary>
        /// Italian
        /// </summary>
        public const string LANGUAGE_ITALIAN = "06";

        /// <summary>
        /// Dutch
        /// </summary>
        public const string LANGUAGE_DUTCH = "07";

        /// <summary>
        /// Norwegian
        /// </summary>
        public const string LANGUAGE_NORWEGIAN = "08";

        /// <summary>
        /// Poland
        /// </summary>
        public const string LANGUAGE_POLISH = "09";

        /// <summary>
        /// Portuguese
        /// </summary>
        public const string LANGUAGE_PORTUGUESE = "10";

        /// <summary>
        /// Slovenian
        /// </summary>
        public const string LANGUAGE_SLOVENIAN = "11";

        /// <summary>
        /// Spain
        /// </summary>
        public const string LANGUAGE_SPANISH = "12";

        /// <summary>
        /// Swedish
        /// </summary>
        public const string LANGUAGE_SWEDISH = "13";

        /// <summary>
        /// Czech
        /// </summary>
        public const string LANGUAGE_CZECH = "14";

        /// <summary>
        /// Hungarian
        /// </summary>
        public const string LANGUAGE_HUNGARIAN = "15";

        /// <summary>
        /// Turkish
        /// </summary>
        public const string LANGUAGE_TURKISH = "16";

        /// <summary>
        /// Russian
        /// </summary>
        public const string LANGUAGE_RUSSIAN = "17";

        /// <summary>
        /// Danish
        /// </summary>
        public const string LANGUAGE_DANISH = "18";

        /// <summary>
        /// Japanese
        /// </summary>
        public const string LANGUAGE_JAPANESE = "19";

        /// <summary>
        /// Korean
        /// </summary>
        public const string LANGUAGE_KOREAN = "20";
    }
}
