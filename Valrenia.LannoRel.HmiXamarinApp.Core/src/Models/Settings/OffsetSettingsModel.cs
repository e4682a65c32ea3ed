namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Settings
{
    /// <summary>
    /// Settings item: The printer's print offset.
    /// </summary>
    public class OffsetSettingsModel
    {
    }
}
