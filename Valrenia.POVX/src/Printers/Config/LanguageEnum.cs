/*
 * Lists the language settings that IPov2AsyncConfigApi reads and writes, each with a Description
 * attribute carrying a display text, plus two alias names.
 */
using System.ComponentModel;

namespace Valrenia.POVX.Printers.Config
{
    /// <summary>
    /// Members take implicit values counting from zero in declaration order, so English is 0,
    /// Slovenian 11, Invalid 21 and Thirdded 37; inserting or reordering members shifts every later
    /// value.
    /// </summary>
    public enum LanguageEnum
    {
        [Description("English")] English,
        [Description("Chinese")] Chinese,
        [Description("German")] German,
        [Description("Finnish")] Finnish,
        [Description("French")] French,
        [Description("Greek")] Greek,
        [Description("Italian")] Italian,
        [Description("Dutch")] Dutch,
        [Description("Norwegian")] Norwegian,
        [Description("Polish")] Polish,
        [Description("Portuguese")] Portuguese,
        [Description("Slovenian")] Slovenian,
        [Description("Spanish")] Spanish,
        [Description("Swedish")] Swedish,
        [Description("Czech")] Czech,
        [Description("Hungarian")] Hungarian,
        [Description("Turkish")] Turkish,
        [Description("Russian")] Russian,
        [Description("Danish")] Danish,
        [Description("Japanese")] Japanese,
        [Description("Korean")] Korean,
        [Description("Invalid")] Invalid,
        [Description("Unknown")] Unknown,
        [Description("Arabic")] Arabic,
        [Description("Brazilian")] Brazilian,
        [Description("ChineseHK")] ChineseHK,
        [Description("ChineseRTL")] ChineseRTL,
        [Description("ChineseSimplified")] ChineseSimplified,
        [Description("Croatian")] Croatian,
        [Description("German2")] German2,
        [Description("Hebrew")] Hebrew,
        [Description("Indonesian")] Indonesian,
        [Description("JapaneseKatakana")] JapaneseKatakana,
        [Description("SerboCroatian")] SerboCroatian,
        [Description("SpanishIberian")] SpanishIberian,
        [Description("Spanish_LA")] Spanish_LA,
        [Description("Thai")] Thai,
        [Description("Thirdded")] Thirdded,

        /// <summary>
        /// INVALID and Slovenic reuse the values 21 and 11; because two names share one value,
        /// Enum.ToString and Enum.GetName may return either name, and these alias fields carry no
        /// Description attribute.
        /// </summary>
        INVALID = Invalid,
        Slovenic = Slovenian,
    }
}
