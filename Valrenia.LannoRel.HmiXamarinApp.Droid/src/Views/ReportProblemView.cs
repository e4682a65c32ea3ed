/*
 * Problem-report screen, shown as a dialog fragment over the MainViewModel activity and built on
 * the phone fullscreen dialog base. All content and actions come from bindings in the inflated
 * layout, and no extra setup is done in code.
 */
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    [MvxDialogFragmentPresentation(ActivityHostViewModelType = typeof(MainViewModel), AddToBackStack = false, Cancelable = true, IsCacheableFragment = false)]
    [Android.Runtime.Register ("ReportProblemView")]
    public class ReportProblemView : BasePhoneFullscreenDialogFragment<ReportProblemViewModel>
    {
        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView (inflater, container, savedInstanceState);

            var view = this.BindingInflate (Resource.Layout.report_problem_view, null);
            return view;
        }
    }
}
