/*
 * Base of the print screens. Navigation hands it a PrintRequest in Prepare, and the bound
 * properties read the printer, material, label count and copies from that request. Printing asks
 * the subclass for its PrintRun through CreateRun, closes this screen, then opens the printing
 * process dialog with that run.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.Server.Models;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services.Printing;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// A print screen: what the page asked to print on which printer. Printing closes it and hands
    /// the print run of its printer kind to the printing dialog.
    /// </summary>
    public abstract class PrintViewModel : BaseViewModel, IMvxViewModel<PrintRequest>
    {
        protected readonly IMvxNavigationService navigationService;
        protected readonly IAbstractBitmapFactory bitmapFactory;
        /// <summary>
        /// Prepare replaces this with the navigation parameter; until then the properties read a
        /// default-constructed request.
        /// </summary>
        protected PrintRequest request = new PrintRequest();

        protected PrintViewModel(IMvxNavigationService navigationService, IAbstractBitmapFactory bitmapFactory)
        {
            this.navigationService = navigationService;
            this.bitmapFactory = bitmapFactory;
            PrintCommand = new MvxAsyncCommand(Print);
            CancelCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public string PrinterName => request.Target?.Name;

        public string MaterialName => request.Material;

        public int Labels => request.Images.Count;

        /// <summary>
        /// The copies printed: at least one.
        /// </summary>
        public int Copies => Math.Max(1, request.Copies);

        /// <summary>
        /// When no "Summary" text is found, the format falls back to "{0} {1}". For example, 3
        /// images with 0 copies requested give "3 1", since Copies raises 0 to 1.
        /// </summary>
        public string Summary => string.Format(TextSource.GetText("Summary") ?? "{0} {1}", Labels, Copies);

        public IMvxCommand PrintCommand { get; }

        public IMvxCommand CancelCommand { get; }

        /// <summary>
        /// Virtual so a subclass can read more from the request after calling this;
        /// PrintPovxViewModel reads the print mode here.
        /// </summary>
        public virtual void Prepare(PrintRequest parameter)
        {
            request = parameter;
        }

        protected abstract PrintRun CreateRun();

        private async Task Print()
        {
            // The run is built before the screen closes, so an exception from CreateRun leaves
            // this screen open and no dialog opens.
            var run = CreateRun();
            await navigationService.Close(this);
            await navigationService.Navigate<PrintingProcessDialogViewModel, PrintRun>(run);
        }
    }
}
