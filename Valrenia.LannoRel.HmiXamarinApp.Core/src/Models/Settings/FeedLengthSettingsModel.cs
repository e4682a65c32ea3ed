namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Settings
{
    /// <summary>
    /// Settings item: The printer's fixed feed length.
    /// </summary>
    public class FeedLengthSettingsModel
    {
    }
}
