/*
 * Shows ApplicationWizardStandardSelectorViewModel as a cancelable dialog fragment over the
 * ProjectManagementViewModel screen, with no back stack entry and no fragment caching.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Projects;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views.Projects
{
    [MvxDialogFragmentPresentation(typeof(ProjectManagementViewModel), AddToBackStack = false, IsCacheableFragment = false, Cancelable = true)]
    [Register("ApplicationWizardStandardSelectorView")]
    public class ApplicationWizardStandardSelectorView : BaseDialogFragment<ApplicationWizardStandardSelectorViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // BindingInflate binds the layout to the view model; the null root means no parent
            // layout parameters are applied. The view from the base OnCreateView is not returned.
            var view = this.BindingInflate(Resource.Layout.application_wizard_standard_selector_view, null);
            return view;
        }
    }
}
