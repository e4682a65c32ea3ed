/*
 * Shows the folder and project lists in a dialog fragment hosted by the ProjectManagementViewModel
 * activity. Projects are laid out in a two-column grid on phones and a three-column grid on other
 * devices. OnCreateView inflates the bound layout and sets up both recycler views. On phones it
 * also looks up a fly-out menu container and a menu button that sits in the host activity's
 * layout. OnStart and OnStop attach and detach the button click handler and the view-model change
 * handler as a pair, so they are live only while the fragment is started.
 */
using Acr.UserDialogs;
using AndroidX.RecyclerView.Widget;
using Valrenia.LannoRel.HmiXamarinApp.Core.Resources;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Adapters;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Adapters.ItemDecoration;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Controls;
using Valrenia.LannoRel.HmiXamarinApp.Droid.TemplateSelectors;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Xamarin.Essentials;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    [MvxDialogFragmentPresentation(ActivityHostViewModelType = typeof(ProjectManagementViewModel), AddToBackStack = false, Cancelable = true, IsCacheableFragment = false)]
    [Android.Runtime.Register ("AllProjectsView")]
    public class AllProjectsView : BaseFragment<AllProjectsViewModel>
    {
        /// <summary>
        /// The project list recycler is kept as a field, while the folder list is only configured
        /// inside OnCreateView.
        /// </summary>
        MvxRecyclerView lstProjectList;

        MyGridLayoutManager gridLayoutManager;
        LinearLayoutManager listLayoutManager;

        GridMarginItemDecoration gridMarginDecor;
        MarginItemDecoration linearMarginDecor;
        
        /// <summary>
        /// These fly-out members are set only on phones and stay null otherwise, which is why
        /// OnStart and OnStop wire the handlers that use them only on phones.
        /// </summary>
        FlyOutContainer flyOutContainer;
        LinearLayout flyOutMenu;
        ImageButton flyOutMenuButton;
        
        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate (Resource.Layout.all_projects_view, null);
            var lstFolderList = view.FindViewById<MvxRecyclerView>(Resource.Id.lstFolders);
            // The template selector picks each folder item's layout, and every folder item gets a
            // small bottom margin.
            lstFolderList.ItemTemplateSelector = new FolderTemplateSelector ();
            lstProjectList = view.FindViewById<MvxRecyclerView>(Resource.Id.lstProjects);
            lstFolderList.AddItemDecoration(new MarginItemDecoration((int) Resources.GetDimension(Resource.Dimension.item_margin_small), DecorationMargin.Bottom));
            
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                flyOutContainer = view.FindViewById<FlyOutContainer>(Resource.Id.flyOutContainer);
                flyOutMenu = view.FindViewById<LinearLayout>(Resource.Id.MenuView);
                // The menu button is looked up in the host activity rather than in the inflated
                // view, because it lies outside this fragment's layout.
                flyOutMenuButton = Activity.FindViewById<ImageButton>(Resource.Id.projects_menu_button);
                
                linearMarginDecor = new MarginItemDecoration((int) Resources.GetDimension(Resource.Dimension.item_margin));
                gridMarginDecor = new GridMarginItemDecoration((int) Resources.GetDimension(Resource.Dimension.item_margin_small));

                // Phones show the projects in two columns, with small margins between grid cells.
                lstProjectList.SetLayoutManager(new MyGridLayoutManager(Activity, 2));
                lstProjectList.RemoveItemDecoration(linearMarginDecor);
                lstProjectList.AddItemDecoration(gridMarginDecor);
            }
            else
            {
                linearMarginDecor = new MarginItemDecoration((int) Resources.GetDimension(Resource.Dimension.item_margin_large));
                gridMarginDecor = new GridMarginItemDecoration((int) Resources.GetDimension(Resource.Dimension.item_margin));

                // Other devices use three columns, with the regular item margin between cells.
                lstProjectList.SetLayoutManager(new MyGridLayoutManager(Activity, 3));
                lstProjectList.RemoveItemDecoration(linearMarginDecor);
                lstProjectList.AddItemDecoration(gridMarginDecor);
            }
            
            return view;
        }

        public override void OnStop()
        {
            base.OnStop();

            // Only phones subscribed in OnStart, so unsubscribing is limited to the same case to
            // keep every += matched by a -=.
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                flyOutMenuButton.Click -= OnMenuClick;
                ViewModel.PropertyChanged -= OnPropertyChanged;
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                flyOutMenuButton.Click += OnMenuClick;
                ViewModel.PropertyChanged += OnPropertyChanged;
            }
        }

        /// <summary>
        /// Closes the fly-out with animation whenever the view model reports that ProjectList
        /// changed.
        /// </summary>
        void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AllProjectsViewModel.ProjectList))
            {
                flyOutContainer.SetOpened(false, true);
            }
        }

        /// <summary>
        /// Toggles the fly-out based on its current animated state and swaps the button icon to
        /// match. A closed menu shows the menu icon and an open one shows the close icon.
        /// </summary>
        void OnMenuClick(object sender, System.EventArgs e)
        {
            if (flyOutContainer.AnimatedOpened)
            {
                flyOutContainer.SetOpened(false, true);
                flyOutMenuButton.SetImageResource(Resource.Drawable.ic_menu);
            }
            else
            {
                flyOutContainer.SetOpened(true, true);
                flyOutMenuButton.SetImageResource(Resource.Drawable.ic_menu_close);
            }
        }
    }
}
