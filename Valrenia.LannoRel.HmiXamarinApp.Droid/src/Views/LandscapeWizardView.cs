/*
 * Tablet form of the wizard screen. It reuses all of WizardView's behaviour and changes only the
 * activity settings, locking the screen to sensor landscape instead of portrait.
 */
using Android.App;
using Android.Content.PM;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    [Activity(
        Theme = "@style/AppTheme.NoActionBar",
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
        ScreenOrientation = ScreenOrientation.SensorLandscape,
        LaunchMode = LaunchMode.SingleTask
        )]
    [MvxActivityPresentation]
    [TabletView]
    public class LandscapeWizardView : WizardView
    {

    }
}
