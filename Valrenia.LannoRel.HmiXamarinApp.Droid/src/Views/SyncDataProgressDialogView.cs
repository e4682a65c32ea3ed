/*
 * Progress dialog for data sync, made non-cancelable so the user cannot dismiss it while it is
 * shown. It is marked cacheable, so MvvmCross may reuse the fragment instance instead of
 * recreating it. Its content is bound to SyncDataProgressViewModel.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    [MvxDialogFragmentPresentation(AddToBackStack = false, Cancelable = false, IsCacheableFragment = true)]
    [Android.Runtime.Register("SyncDataProgressDialogView")]
    public class SyncDataProgressDialogView : BaseDialogFragment<SyncDataProgressViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.sync_data_progress_dialog_view, null);
            return view;
        }
    }
}
