/*
 * Hosts project management as a landscape, single-task activity whose tabs come from the view
 * model's ManagmentTypes array. InitTabs turns each supported type into a ViewPager page with its
 * own view model request and records that page's type in pageTypes, so a position maps back to a
 * type. The selected type picks the starting page. That choice, and each later page change, hides
 * or shows the projects menu button.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using Valrenia.LannoRel.HmiXamarinApp.Core.Platform;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.ViewPager;
using MvvmCross.ViewModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views.Projects
{
    [MvxActivityPresentation]
    [Activity(Theme = "@style/AppTheme.NoActionBar", ScreenOrientation = ScreenOrientation.SensorLandscape, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,LaunchMode = LaunchMode.SingleTask)]
    [TabletView]
    public class ProjectManagementTabletView : BaseActivity<ProjectManagementViewModel>
    {
        /// <summary>
        /// Array last used to build the tabs. OnStart compares it by reference, so changing items
        /// inside the same array does not rebuild the pages.
        /// </summary>
        private ProjectManagmentTypeEnum[] projectManagmentTypes;
        /// <summary>
        /// The type of each page, by page position.
        /// </summary>
        private List<ProjectManagmentTypeEnum> pageTypes = new List<ProjectManagmentTypeEnum>();
        private ViewPager viewPager;
        /// <summary>
        /// May be absent from the layout, so the show and hide methods check it for null.
        /// </summary>
        private View menuButton;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.project_management_view);

            viewPager = FindViewById<ViewPager>(Resource.Id.viewPager);
            // Keeps up to two pages on each side of the current one alive, so with three pages
            // none is destroyed while swiping.
            viewPager.OffscreenPageLimit = 2;
            menuButton = FindViewById<View>(Resource.Id.projects_menu_button);
            InitTabs(ViewModel.ManagmentTypes);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // On the first start after OnCreate the references match and nothing is rebuilt; a new
            // array from the view model triggers a rebuild.
            if (projectManagmentTypes != ViewModel.ManagmentTypes)
            {
                InitTabs(ViewModel.ManagmentTypes);
            }

            // Subscribed after any InitTabs call and removed in OnStop. A restarted activity
            // therefore holds one handler, and the initial SetCurrentItem never reaches
            // OnPageSelected.
            viewPager.PageSelected += OnPageSelected;
        }

        protected override void OnStop()
        {
            base.OnStop();
            viewPager.PageSelected -= OnPageSelected;
        }

        void InitTabs(ProjectManagmentTypeEnum[] projectManagmentTypes)
        {
            // With no pager or no types, the existing pages and pageTypes stay as they were.
            if (viewPager != null && projectManagmentTypes != null)
            {
                var fragmentsInfo = new List<MvxViewPagerFragmentInfo>();
                this.projectManagmentTypes = projectManagmentTypes;
                pageTypes = new List<ProjectManagmentTypeEnum>();

                // Tab order follows the array order; types other than the three handled add no
                // page, so pageTypes keeps the type of each page.
                foreach (var type in this.projectManagmentTypes)
                {
                    if (type == ProjectManagmentTypeEnum.INSERTED_MATERIALS)
                    {
                        var dictionary = new Dictionary<string, string>();
                        // The page's view model receives the current Material under the key
                        // "material".
                        dictionary.Add("material", ViewModel.Material);

                        fragmentsInfo.Add(new MvxViewPagerFragmentInfo(ViewModel.TextSource.GetText("ProjectsMatchInsertedMaterials"), $"MatchMaterialProjectsView", typeof(MatchMaterialProjectsView), new MvxViewModelRequest<MatchMaterialProjectsViewModel>(new MvxBundle(dictionary), null)));
                    }
                    else if (type == ProjectManagmentTypeEnum.PROJECTS)
                    {
                        fragmentsInfo.Add(new MvxViewPagerFragmentInfo(ViewModel.TextSource.GetText("AllProjects"), $"AllProjectsView",
                        typeof(AllProjectsView), new MvxViewModelRequest<AllProjectsViewModel>(null, null)));
                    }
                    else if (type == ProjectManagmentTypeEnum.WIZARD_INSERTED_MATERIALS)
                    {
                        fragmentsInfo.Add(new MvxViewPagerFragmentInfo(ViewModel.TextSource.GetText("WizardMatchInsertedMaterials"), $"MatchApplicationWizardView",
                        typeof(MatchApplicationWizardView), new MvxViewModelRequest<MatchApplicationWizardViewModel>(null, null)));
                    }

                    // Example: types [WIZARD, PROJECTS, INSERTED_MATERIALS] yield two pages and
                    // pageTypes [PROJECTS, INSERTED_MATERIALS], so page 0 maps to PROJECTS.
                    if (fragmentsInfo.Count > pageTypes.Count)
                    {
                        pageTypes.Add(type);
                    }
                }

                viewPager.Adapter = new MvxCachingFragmentStatePagerAdapter(this, this.SupportFragmentManager, fragmentsInfo);
                // The pager's own state is not saved with the view hierarchy; the page is chosen
                // from SelectedManagmentType below instead.
                viewPager.SaveFromParentEnabled = false;
                var tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
                tabLayout.SetupWithViewPager(viewPager);

                // The button is hidden directly here because OnPageSelected is not subscribed
                // while the starting page is set.
                if (ViewModel.SelectedManagmentType == ProjectManagmentTypeEnum.WIZARD
                    || ViewModel.SelectedManagmentType == ProjectManagmentTypeEnum.INSERTED_MATERIALS  || ViewModel.SelectedManagmentType == ProjectManagmentTypeEnum.WIZARD_INSERTED_MATERIALS)
                {
                    HideProjectsActionsView();
                }
                // If the selected type has no page, IndexOf returns -1.
                viewPager.SetCurrentItem(pageTypes.IndexOf(ViewModel.SelectedManagmentType), false);
            }
        }

        void OnPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            // pageTypes has one entry per page, so e.Position indexes it directly. The PROJECTS
            // page shows the menu button; material and wizard pages hide it.
            if (pageTypes[e.Position] == ProjectManagmentTypeEnum.WIZARD
                || pageTypes[e.Position] == ProjectManagmentTypeEnum.WIZARD_INSERTED_MATERIALS  || pageTypes[e.Position] == ProjectManagmentTypeEnum.INSERTED_MATERIALS)
            {
                HideProjectsActionsView();
            }
            else
            {
                ShowProjectsActionsView();
            }
        }

        void ShowProjectsActionsView()
        {
            if (menuButton != null)
            {
                menuButton.Visibility = ViewStates.Visible;
                menuButton.Clickable = true;
            }
        }
        void HideProjectsActionsView()
        {
            if (menuButton != null)
            {
                // Invisible keeps the button's layout space, and disabling clicks stops taps on
                // it.
                menuButton.Visibility = ViewStates.Invisible;
                menuButton.Clickable = false;
            }

            // EditModeCommand runs with a null parameter only while EditMode is on.
            if (ViewModel.EditMode)
            {
                ViewModel.EditModeCommand.Execute(null);
            }
        }
    }
}
