/*
 * Tablet form of the text input dialog, shown as a dialog fragment in the
 * ProjectManagementViewModel activity. It inflates the input layout with bindings to
 * InputTextDialogViewModel. On phones, the same view model is shown by the InputTextDialogView
 * activity.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Views.Projects;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    [MvxDialogFragmentPresentation(ActivityHostViewModelType = typeof(Core.ViewModels.ProjectManagementViewModel), AddToBackStack = false,
        Cancelable = true, IsCacheableFragment = false)]
    [Android.Runtime.Register("InputTextDialogTabletView")]
    [TabletView]
    public class InputTextDialogTabletView : BaseDialogFragment<InputTextDialogViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The phone activity uses this same layout, so any change to the layout affects both
            // forms.
            var view = this.BindingInflate(Resource.Layout.input_text_dialog_view, null);
            return view;
        }
    }
}
