/*
 * Builds the project grid for the application wizard as a dialog fragment in the project
 * management activity. OnCreateView inflates the bound layout, finds the wizard project list, and
 * then picks a grid layout manager and a spacing decoration from the device idiom. The fragment is
 * not cached, so each presentation creates a new list, and decorations never pile up across
 * showings.
 */
using Valrenia.LannoRel.HmiXamarinApp.Droid.Adapters;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Adapters.ItemDecoration;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Xamarin.Essentials;
using Valrenia.LannoRel.HmiXamarinApp.Core.Resources;
using Valrenia.LannoRel.HmiXamarinApp.Droid.TemplateSelectors;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Android.Transitions;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    /// <summary>
    /// Grid for choosing a project in the application wizard. Phones get two columns; every other
    /// idiom gets three, with wider spacing on phones' counterpart.
    /// </summary>
    [MvxDialogFragmentPresentation(ActivityHostViewModelType = typeof(ProjectManagementViewModel), AddToBackStack = false, Cancelable = true, IsCacheableFragment = false)]
    [Android.Runtime.Register ("MatchApplicationWizardView")]
    public class MatchApplicationWizardView : BaseFragment<MatchApplicationWizardViewModel>
    {
        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The layout is inflated with a null parent, so the container's layout parameters are
            // not applied to its root, while its bindings attach to this fragment's view model.
            var view = this.BindingInflate(Resource.Layout.match_application_wizard_view, null);
            var lstProjectList = view.FindViewById<MvxRecyclerView>(Resource.Id.lstWizardProjects);
            
            // Each branch adds its decoration exactly once. Phones use a different spacing
            // dimension from other idioms.
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                lstProjectList.SetLayoutManager(new MyGridLayoutManager(Activity, 2));
                // GetDimension returns pixels as a float, and the cast truncates them, so 7.5 px
                // becomes 7.
                var gridMarginDecor = new GridMarginItemDecoration((int)Resources.GetDimension(Resource.Dimension.item_margin_small));
                lstProjectList.AddItemDecoration(gridMarginDecor);
            }
            else
            {
                // Tablets and every other idiom, including unknown ones, fall into this branch.
                lstProjectList.SetLayoutManager(new MyGridLayoutManager(Activity, 3));
                var gridMarginDecor = new GridMarginItemDecoration((int)Resources.GetDimension(Resource.Dimension.item_margin));
                lstProjectList.AddItemDecoration(gridMarginDecor);
            }
            // The list is fully set up before the view is returned, so the first layout pass
            // already uses the chosen column count.
            return view;
        }
    }
}
