/*
 * Presents the sync success dialog by inflating its bound layout. Its content and closing actions
 * come from bindings to its view model.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    /// <summary>
    /// The sync success dialog. It cannot be cancelled, so it is closed only through its own
    /// controls.
    /// </summary>
    [MvxDialogFragmentPresentation(AddToBackStack = false, Cancelable = false, IsCacheableFragment = false)]
    [Android.Runtime.Register("SyncDataDoneDialogView")]
    public class SyncDataDoneDialogView : BaseDialogFragment<SyncDataDoneViewModel>
    {
        public event EventHandler OnDownloadFilesDone;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base result is dropped, and the bound layout below becomes the dialog's view.
            base.OnCreateView(inflater, container, savedInstanceState);
            // The layout is inflated with a null parent, so no container layout parameters reach
            // its root.
            var view = this.BindingInflate(Resource.Layout.sync_data_done_dialog_view, null);
            return view;
        }
    }
}
