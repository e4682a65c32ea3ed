/*
 * Presents the sync-in-progress dialog by inflating its bound layout. It adds no logic of its own,
 * so the content and any actions come from the layout's bindings to the sync view model.
 */
using Android.OS;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs;
using Android.Content;
using AndroidX.Core.Content;
using Android.Content.PM;
using Android.App;
using Android.Widget;
using AndroidX.Core.App;
using Android;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    /// <summary>
    /// Shown during data sync. It cannot be cancelled, so the user cannot dismiss it by tapping
    /// outside or pressing back.
    /// </summary>
    [MvxDialogFragmentPresentation(AddToBackStack = false, Cancelable = false, IsCacheableFragment = false)]
    [Android.Runtime.Register("SyncDataDialogView")]
    public class SyncDataDialogView : BaseDialogFragment<SyncDataViewModel>
    {
        private bool isInitialFilesDownloaded = true;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base view is ignored, and the inflated layout is returned as the dialog's
            // content.
            base.OnCreateView(inflater, container, savedInstanceState);
            // The layout is inflated without a parent, so the dialog window, not a container,
            // sizes its root.
            var view = this.BindingInflate(Resource.Layout.sync_data_dialog_view, null);
            return view;
        }
    }
}
