namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Settings
{
    /// <summary>
    /// Settings item: The printer's display language.
    /// </summary>
    public class LanguageSettingsModel
    {
    }
}
