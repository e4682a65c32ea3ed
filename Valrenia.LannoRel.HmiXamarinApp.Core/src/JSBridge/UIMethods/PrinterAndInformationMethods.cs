using System.Threading.Tasks;
using LanroTor.Core.Printers;
using MvvmCross;
using MvvmCross.Navigation;
using Newtonsoft.Json.Linq;
using ThermomarkOld.Core.Driver;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.Attributes;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.DTO;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services.Printing;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.PrinterUpdate;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Print;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.UIMethods
{
    /// <summary>
    /// The page's routes to the printing, printer firmware update and information screens. A
    /// request the app cannot serve is answered on "/request-refused" with its route and the reason.
    /// </summary>
    public class PrinterAndInformationMethods
    {
        public const string RefusedRoute = "/request-refused";

        private readonly IMvxNavigationService navigationService;
        private readonly JSBridgeEngine engine;

        public PrinterAndInformationMethods(IMvxNavigationService navigationService, JSBridgeEngine engine)
        {
            this.navigationService = navigationService;
            this.engine = engine;
        }

        /// <summary>
        /// Made on first use, once the main view is shown (see MainViewModel.BeginDiscovery).
        /// </summary>
        private static PrinterManager Printers => Mvx.IoCProvider.Resolve<IHMIApplication>().PrinterManager;

        /// <summary>
        /// Opens the print screen of the chosen printer's kind (the page's printer, else the
        /// active one), which becomes the active printer.
        /// </summary>
        [JSBridgeMethod("ws/print/labels")]
        public Task Print(PrintRequest request)
        {
            var printer = Choose(request?.Printer);
            if (printer == null || request.Images.Count == 0)
            {
                return Refuse("ws/print/labels", printer == null ? "PrinterNotFound" : "NoLabels");
            }

            request.Target = printer;
            switch (printer)
            {
                case IPov2Print _:
                    return navigationService.Navigate<PrintPovxViewModel, PrintRequest>(request);
                case IThermomarkPrinter _:
                    return navigationService.Navigate<PrintThermomarkViewModel, PrintRequest>(request);
                default:
                    return Refuse("ws/print/labels", "PrinterNotSupported");
            }
        }

        /// <summary>
        /// Opens the firmware update of the page's LanroTor printer (data: {"printer": address}).
        /// </summary>
        [JSBridgeMethod("ws/printer/firmware-update")]
        public Task UpdateFirmware(JObject data)
        {
            var printer = Choose(data?.Value<string>("printer"));
            return printer is LanrotorAbstractPrinter lanroTor
                ? navigationService.Navigate<PrinterFirmwareUpdateViewModel, LanrotorAbstractPrinter>(lanroTor)
                : Refuse("ws/printer/firmware-update", printer == null ? "PrinterNotFound" : "PrinterNotSupported");
        }

        [JSBridgeMethod("ws/app/information")]
        public Task ShowInformation()
        {
            return navigationService.Navigate<InformationListViewModel>();
        }

        private IPrinter Choose(string address)
        {
            var printers = Printers;
            if (string.IsNullOrEmpty(address))
            {
                return printers.EnsureActivePrinter();
            }

            var printer = printers.FindPrinterByAddress(address);
            if (printer != null)
            {
                printers.SetActivePrinterById(printer.PrinterId);
            }

            return printer;
        }

        private Task Refuse(string route, string reason)
        {
            LannorelLogger.Instance.Error($"Request {route} refused: {reason}");
            return engine.PushToUI(JSBridgeContainer.Create(RefusedRoute, new JObject { ["route"] = route, ["error"] = reason }));
        }
    }
}
