/*
 * The tablet form of the information list: a cancelable dialog fragment hosted by the main view
 * model's activity, not added to the back stack and not cached. It binding-inflates the same
 * information_list_view layout that the phone activity InformationListView uses.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Controls;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    [TabletView]
    [Register(nameof(InformationListTabletView))]
    [MvxDialogFragmentPresentation(ActivityHostViewModelType = typeof(MainViewModel),
        AddToBackStack = false,
        Cancelable = true,
        IsCacheableFragment = false)]
    public class InformationListTabletView : BasePhoneFullscreenDialogFragment<InformationListViewModel>
    {

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Its result is discarded; the returned view is the one inflated with bindings.
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.information_list_view, null);

            return view;
        }
    }
}
