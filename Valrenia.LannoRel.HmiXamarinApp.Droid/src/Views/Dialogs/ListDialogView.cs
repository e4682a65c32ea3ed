/*
 * Shows ListDialogViewModel as a cancelable dialog fragment over the ProjectManagementViewModel
 * screen. It is not added to the back stack and is not cached.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views.Dialogs
{
    [MvxDialogFragmentPresentation(typeof(ProjectManagementViewModel), AddToBackStack = false, IsCacheableFragment = false, Cancelable = true)]
    [Register("ListDialogView")]
    public class ListDialogView : BaseDialogFragment<ListDialogViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The layout is inflated with bindings to the view model and a null root. The base
            // OnCreateView still runs, but its returned view is not used.
            var view = this.BindingInflate(Resource.Layout.list_dialog_view, null);
            return view;
        }
    }
}
