/*
 * Shows the settings screen on tablets as a cancelable dialog fragment hosted by the MainViewModel
 * activity and kept off the back stack. OnCreateView calls the base but ignores the view it
 * returns. It then inflates settings_view through the binding context so the layout's bindings are
 * applied.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Settings;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views.Settings
{
    [TabletView]
    [MvxDialogFragmentPresentation(ActivityHostViewModelType = typeof(MainViewModel), AddToBackStack = false, Cancelable = true, IsCacheableFragment = false)]
    [Register("SettingsTabletView")]
    public class SettingsTabletView : BasePhoneFullscreenDialogFragment<SettingsViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.settings_view, null);

            return view;
        }
    }
}
