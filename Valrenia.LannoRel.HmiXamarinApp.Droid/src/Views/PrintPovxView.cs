/*
 * A print settings dialog that mirrors two view model values in its controls: the cropmark kind
 * through a tab layout and the print mode through a radio group. After the view is created, both
 * controls are set from the view model. The tab handler is attached in OnStart and detached in
 * OnStop, so tab changes write back to the view model only while the dialog is started; tab 0 maps
 * to Short and tab 1 to Long. Since the initial tab is selected before OnStart attaches the
 * handler, that selection does not write back.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Tabs;
using Valrenia.LannoRel.HmiXamarinApp.Core.Enums;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Controls;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    [Register(nameof(PrintPovxView))]
    [MvxDialogFragmentPresentation(ActivityHostViewModelType = typeof(MainViewModel),
        AddToBackStack = false,
        Cancelable = true,
        IsCacheableFragment = false)]
    public class PrintPovxView : BasePhoneFullscreenDialogFragment<PrintPovxViewModel>
    {
        private TabLayout grpCropmarkType;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base result is discarded; the dialog shows the view inflated with bindings on
            // the next line.
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.print_povx_view, null);

            // Must exist in the layout, since OnStart and OnStop use it without a null check.
            grpCropmarkType = view.FindViewById<TabLayout>(Resource.Id.grp_cropmark);

            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            grpCropmarkType.TabSelected += OnOnCropmarkTypeTabSelected;
        }

        public override void OnStop()
        {
            base.OnStop();
            grpCropmarkType.TabSelected -= OnOnCropmarkTypeTabSelected;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            SetSelectedPrinMode(view);
            SetSelectedCropmarkMode();
        }

        private void SetSelectedCropmarkMode()
        {
            TabLayout.Tab selectedTab = null;
            // Any other cropmark value leaves the tabs as the layout had them.
            switch (ViewModel.Cropmark)
            {
                case CorpmarkEnum.Short:
                    selectedTab = grpCropmarkType.GetTabAt(0);
                    break;
                case CorpmarkEnum.Long:
                    selectedTab = grpCropmarkType.GetTabAt(1);
                    break;
                default:
                    break;
            }
            selectedTab?.Select();
        }

        private void OnOnCropmarkTypeTabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            // Positions other than 0 and 1 leave the view model unchanged.
            switch (e.Tab.Position)
            {
                case 0:
                    ViewModel.Cropmark = CorpmarkEnum.Short;
                    break;

                case 1:
                    ViewModel.Cropmark = CorpmarkEnum.Long;
                    break;
                default:
                    break;
            }
        }
        private void SetSelectedPrinMode(View view)
        {
            RadioGroup grpPrintMode = view.FindViewById<RadioGroup>(Resource.Id.grp_print_mode);
            // Only sets the initial check; a print mode with no matching case leaves the group as
            // inflated.
            switch (ViewModel.PrintMode)
            {
                case PrintModeEnum.ZxP:
                    grpPrintMode.Check(Resource.Id.zxp_print_mode);
                    break;
                case PrintModeEnum.AddedRepeat:
                    grpPrintMode.Check(Resource.Id.repeat_print_mode);
                    break;
                case PrintModeEnum.SpreadRepeat:
                    grpPrintMode.Check(Resource.Id.spread_print_mode);
                    break;
                default:
                    break;
            }
        }
    }
}
