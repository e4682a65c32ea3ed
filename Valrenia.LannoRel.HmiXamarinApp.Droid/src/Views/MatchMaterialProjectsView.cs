/*
 * Shows the projects matching a material as a grid in a dialog fragment hosted by the
 * ProjectManagementViewModel activity. Phones get two columns and other devices get four. Both use
 * the regular item margin around each cell.
 */
using Valrenia.LannoRel.HmiXamarinApp.Droid.Adapters;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Adapters.ItemDecoration;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    [MvxDialogFragmentPresentation(ActivityHostViewModelType = typeof(ProjectManagementViewModel), AddToBackStack = false, Cancelable = true, IsCacheableFragment = false)]
    [Android.Runtime.Register ("MatchMaterialProjectsView")]
    public class MatchMaterialProjectsView : BaseFragment<MatchMaterialProjectsViewModel>
    {
        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Bindings come from the inflated layout, and only the recycler's layout manager and
            // cell spacing are set in code.
            var view = this.BindingInflate (Resource.Layout.match_material_projects_view, null);
            var lstProjectList = view.FindViewById<MvxRecyclerView>(Resource.Id.lstProjects);
            
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                lstProjectList.SetLayoutManager(new MyGridLayoutManager(Activity, 2));
            }
            else
            {
                lstProjectList.SetLayoutManager(new MyGridLayoutManager(Activity, 4));
            }
            
            // A new decoration is added each time the view is created. Because the recycler
            // belongs to that freshly inflated view, the spacing is not applied twice.
            var gridMarginDecor = new GridMarginItemDecoration((int)Resources.GetDimension(Resource.Dimension.item_margin));
            lstProjectList.AddItemDecoration(gridMarginDecor);

            return view;
        }
    }
}
