/*
 * Phone activity for the settings screen, locked to sensor portrait with a single-task launch
 * mode. Its only work is to set settings_view as its content after the base OnCreate has run.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Settings;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views.Settings
{
    [PhoneView]
    [Activity(LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.SensorPortrait, Theme = "@style/AppTheme.NoActionBar")]
    public class SettingsView : BaseActivity<SettingsViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            
            SetContentView(Resource.Layout.settings_view);
        }
    }
}
