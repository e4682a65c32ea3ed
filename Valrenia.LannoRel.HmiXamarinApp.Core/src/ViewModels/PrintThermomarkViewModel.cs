using MvvmCross.Navigation;
using ThermomarkOld.Core.Driver;
using Valrenia.LannoRel.HmiXamarinApp.Core.Server.Models;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services.Printing;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// The print of a Thermomark printer: what is printed where. Printing hands the print to the
    /// printing dialog.
    /// </summary>
    public class PrintThermomarkViewModel : PrintViewModel
    {
        /// <summary>
        /// The printers' resolution: the label's size follows from its image.
        /// </summary>
        private const double DotsPerMm = 300 / 25.4;

        public PrintThermomarkViewModel(IMvxNavigationService navigationService, IAbstractBitmapFactory bitmapFactory)
            : base(navigationService, bitmapFactory)
        {
        }

        protected override PrintRun CreateRun()
        {
            var first = bitmapFactory.FromBytes(PrintRequest.ImageBytes(request.Images[0]));
            return new ThermomarkPrintRun((IThermomarkPrinter)request.Target, request.Material, Copies,
                request.Images, first.Width / DotsPerMm, first.Height / DotsPerMm);
        }
    }
}
