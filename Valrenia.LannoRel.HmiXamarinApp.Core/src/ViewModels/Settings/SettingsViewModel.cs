namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Settings
{
    /// <summary>
    /// The printer settings entry.
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
    }
}
