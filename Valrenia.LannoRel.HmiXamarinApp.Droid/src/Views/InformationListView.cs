/*
 * The phone form of the information list, a portrait activity in SingleTask mode, so launching it
 * again reuses the existing instance in its task. The layout is set after base.OnCreate has set up
 * the view model.
 */
using Android.App;
using Android.OS;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    [PhoneView]
    [Activity(Theme = "@style/AppTheme.NoActionBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.SensorPortrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
    public class InformationListView : BaseActivity<InformationListViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.information_list_view);
        }
    }
}
