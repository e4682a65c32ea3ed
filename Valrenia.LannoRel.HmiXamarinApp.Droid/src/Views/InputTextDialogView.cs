/*
 * Phone form of the text input dialog, shown as a portrait-only single-task activity with no
 * action bar. Its content comes from the input layout it shares with the tablet dialog fragment.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    [Activity(
        Theme = "@style/AppTheme.NoActionBar",
        ScreenOrientation = ScreenOrientation.SensorPortrait,
        LaunchMode = LaunchMode.SingleTask
        )]
    [PhoneView]
    public class InputTextDialogView : BaseActivity<InputTextDialogViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.input_text_dialog_view);
        }
    }
}
