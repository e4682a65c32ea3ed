namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Settings
{
    /// <summary>
    /// Settings item: The printer's automatic power-off time.
    /// </summary>
    public class AutoOffSettingsModel
    {
    }
}
