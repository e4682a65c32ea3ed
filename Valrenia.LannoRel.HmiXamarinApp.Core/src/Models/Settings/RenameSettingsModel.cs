namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Settings
{
    /// <summary>
    /// Settings item: The printer's name.
    /// </summary>
    public class RenameSettingsModel
    {
    }
}
