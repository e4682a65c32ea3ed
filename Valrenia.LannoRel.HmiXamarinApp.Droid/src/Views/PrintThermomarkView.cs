/*
 * Inflates the bound print layout as the fragment's whole view. Everything the screen shows and
 * does comes from that layout's bindings to its view model.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Droid.TemplateSelectors;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views
{
    /// <summary>
    /// The print screen, hosted by the main view model's activity. The base class handles
    /// fullscreen behaviour on phones.
    /// </summary>
    [MvxDialogFragmentPresentation(ActivityHostViewModelType = typeof(MainViewModel), AddToBackStack = false, Cancelable = true, IsCacheableFragment = false)]
    [Android.Runtime.Register ("PrintThermomarkView")]
    public class PrintThermomarkView : BasePhoneFullscreenDialogFragment<PrintThermomarkViewModel>
    {
        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view returned by the base call is discarded, and the bound layout below becomes
            // the fragment's content instead.
            base.OnCreateView (inflater, container, savedInstanceState);

            // The null parent means container layout parameters are not applied to the root.
            var view = this.BindingInflate (Resource.Layout.print_thermomark_view, null);
            return view;
        }
    }
}
