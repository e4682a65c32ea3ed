/*
 * Presents PrinterFirmwareUpdateViewModel as a portrait, single-task activity marked PhoneView.
 * After the base OnCreate it sets printer_firmware_update_view as content, the same layout the
 * TabletView dialog inflates.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.PrinterUpdate;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views.PrinterUpdate
{
    [Activity(ScreenOrientation = ScreenOrientation.SensorPortrait, LaunchMode = LaunchMode.SingleTask, Theme = "@style/AppTheme.NoActionBar")]
    [PhoneView]
    public class PrinterFirmwareUpdateView : BaseActivity<PrinterFirmwareUpdateViewModel>
    {
         protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.printer_firmware_update_view);
        }

    }
}
