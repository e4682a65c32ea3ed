/*
 * Opens the system Bluetooth settings screen from the application context. The NewTask flag is
 * required when starting an activity from outside an activity context.
 */
using Android.Content;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Dependencies
{
    public class SettingsApplicationAndroidService : ISettingsApplicationService
    {
        public void OpenBluetoothSettings()
        {
            var intent = new Intent("android.settings.BLUETOOTH_SETTINGS");
            intent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }
    }
}
