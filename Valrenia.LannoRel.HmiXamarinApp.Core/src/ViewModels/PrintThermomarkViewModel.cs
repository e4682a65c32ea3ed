using System;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using ThermomarkOld.Core.Driver;
using Valrenia.LannoRel.HmiXamarinApp.Core.Server.Models;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services.Printing;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// The print of a Thermomark printer: what is printed where. Printing hands the print to the
    /// printing dialog.
    /// </summary>
    public class PrintThermomarkViewModel : BaseViewModel, IMvxViewModel<PrintRequest>
    {
        /// <summary>
        /// The printers' resolution: the label's size follows from its image.
        /// </summary>
        private const double DotsPerMm = 300 / 25.4;

        private readonly IMvxNavigationService navigationService;
        private readonly IAbstractBitmapFactory bitmapFactory;
        private PrintRequest request = new PrintRequest();

        public PrintThermomarkViewModel(IMvxNavigationService navigationService, IAbstractBitmapFactory bitmapFactory)
        {
            this.navigationService = navigationService;
            this.bitmapFactory = bitmapFactory;
            PrintCommand = new MvxAsyncCommand(Print);
            CancelCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public string PrinterName => request.Target?.Name;

        public string MaterialName => request.Material;

        public int Labels => request.Images.Count;

        public int Copies => request.Copies;

        public string Summary => string.Format(TextSource.GetText("Summary") ?? "{0} {1}", Labels, Copies);

        public IMvxCommand PrintCommand { get; }

        public IMvxCommand CancelCommand { get; }

        public void Prepare(PrintRequest parameter)
        {
            request = parameter;
        }

        private async System.Threading.Tasks.Task Print()
        {
            var first = bitmapFactory.FromBytes(PrintRequest.ImageBytes(request.Images[0]));
            var run = new ThermomarkPrintRun((IThermomarkPrinter)request.Target, request.Material, Math.Max(1, request.Copies),
                request.Images, first.Width / DotsPerMm, first.Height / DotsPerMm);
            await navigationService.Close(this);
            await navigationService.Navigate<PrintingProcessDialogViewModel, PrintRun>(run);
        }
    }
}
