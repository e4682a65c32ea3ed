/*
 * A save-project dialog fragment hosted by the editor's activity, not added to the back stack,
 * cancelable and not cached. It binding-inflates the save_project_view layout and gives its file
 * recycler view a SaveProjectTemplateSelector, which the recycler uses to pick a row layout for
 * each item.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Editor;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Controls;
using Valrenia.LannoRel.HmiXamarinApp.Droid.TemplateSelectors;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    [Register(nameof(SaveProjectTabletView))]
    [MvxDialogFragmentPresentation(ActivityHostViewModelType = typeof(EditorViewModel),
        AddToBackStack = false,
        Cancelable = true,
        IsCacheableFragment = false)]
    public class SaveProjectTabletView : BasePhoneFullscreenDialogFragment<SaveProjectViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base result is discarded in favour of the view inflated with bindings.
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.save_project_view, null);
            // The recycler must exist in the layout, or setting the selector throws.
            var fileRecycleview = view.FindViewById<MvvmCross.DroidX.RecyclerView.MvxRecyclerView>(Resource.Id.file_recyclerView);
            fileRecycleview.ItemTemplateSelector = new SaveProjectTemplateSelector();
            
            return view;
        }

    }
}
