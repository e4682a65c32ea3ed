/*
 * Error dialog for data sync, shown as a non-cancelable dialog fragment so that a back press or a
 * touch outside does not dismiss it. Its text and actions come entirely from bindings to
 * SyncDataErrorViewModel.
 */
using Android.OS;
using Android.Views;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    [MvxDialogFragmentPresentation(AddToBackStack = false, Cancelable = false, IsCacheableFragment = false)]
    [Android.Runtime.Register("SyncDataErrorDialoView")]
    public class SyncDataErrorDialoView : BaseDialogFragment<SyncDataErrorViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.sync_data_error_dialog_view, null);
            return view;
        }
    }
}
