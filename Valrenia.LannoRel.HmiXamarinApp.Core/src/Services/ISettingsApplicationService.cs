namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// Opens system settings screens.
    /// </summary>
    public interface ISettingsApplicationService
    {
        void OpenBluetoothSettings();
    }
}
