/*
 * Shows PrinterFirmwareUpdateViewModel as a cancelable dialog fragment over the MainViewModel
 * screen, marked TabletView, with no back stack entry and no caching. It inflates, with bindings,
 * the same printer_firmware_update_view layout that the PhoneView activity uses for this view
 * model. The base OnCreateView result is discarded.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.PrinterUpdate;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Utils;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Views.PrinterUpdate
{
    [MvxDialogFragmentPresentation(typeof(Core.ViewModels.MainViewModel), AddToBackStack = false, IsCacheableFragment = false, Cancelable = true)]
    [Register("PrinterFirmwareUpdateTabletView")]
    [TabletView]
    public class PrinterFirmwareUpdateTabletView : BasePhoneFullscreenDialogFragment<PrinterFirmwareUpdateViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.printer_firmware_update_view, null);
            return view;
        }
    }
}
