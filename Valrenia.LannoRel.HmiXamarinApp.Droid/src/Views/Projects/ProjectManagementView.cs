/*
 * Phone version of project management. It inherits all tab building, page selection and
 * menu-button handling from ProjectManagementTabletView. Only the attributes differ: portrait
 * orientation and the PhoneView marker replace landscape and TabletView.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using Valrenia.LannoRel.HmiXamarinApp.Core.Platform;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using MvvmCross;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.ViewPager;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views.Projects
{
    [MvxActivityPresentation]
    [Activity(Theme = "@style/AppTheme.NoActionBar", ScreenOrientation = ScreenOrientation.SensorPortrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, LaunchMode = LaunchMode.SingleTask)]
    [PhoneView]
    public class ProjectManagementView : ProjectManagementTabletView
    {
    }
}
