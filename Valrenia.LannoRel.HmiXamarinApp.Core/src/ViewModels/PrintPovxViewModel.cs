using System;
using System.Linq;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.Enums;
using Valrenia.LannoRel.HmiXamarinApp.Core.Server.Models;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services.Printing;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess;
using Valrenia.POVX.Printers.Data;
using Valrenia.POVX.Printers.Print;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// The print options of a POVX printer: the crop marks between the labels, chosen here, and
    /// the print mode that the page asked for. Printing hands the print to the printing dialog.
    /// </summary>
    public class PrintPovxViewModel : BaseViewModel, IMvxViewModel<PrintRequest>
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IAbstractBitmapFactory bitmapFactory;
        private PrintRequest request = new PrintRequest();
        private CorpmarkEnum cropmark = CorpmarkEnum.Short;
        private PrintModeEnum printMode = PrintModeEnum.ZxP;

        public PrintPovxViewModel(IMvxNavigationService navigationService, IAbstractBitmapFactory bitmapFactory)
        {
            this.navigationService = navigationService;
            this.bitmapFactory = bitmapFactory;
            PrintCommand = new MvxAsyncCommand(Print);
            CancelCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public CorpmarkEnum Cropmark
        {
            get => cropmark;
            set => SetProperty(ref cropmark, value);
        }

        public PrintModeEnum PrintMode
        {
            get => printMode;
            set => SetProperty(ref printMode, value);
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
            PrintMode = Enum.TryParse<PrintModeEnum>(parameter.PrintMode, out var mode) ? mode : PrintModeEnum.ZxP;
        }

        /// <summary>
        /// The choices where the print config has a setting for them: the crop mark is the line
        /// between the labels (short: dashed, long: solid); with ZxP each copy is cut off, with
        /// AddedRepeat the copies follow one another with the same line between them. The print
        /// config orders pages copy by copy only, so SpreadRepeat has no setting and prints as ZxP.
        /// </summary>
        public static PrintConfig BuildConfig(int labels, int copies, bool dieCut, CorpmarkEnum cropmark, PrintModeEnum printMode)
        {
            var line = cropmark == CorpmarkEnum.Long ? SplitLineEnum.Solid : SplitLineEnum.Dashed;
            return PrintConfig.New(dieCut)
                .SetPagesCount(labels, line)
                .SetCopiesCount(copies, printMode == PrintModeEnum.AddedRepeat ? line : SplitLineEnum.Cut)
                .SetDividerAfter(SplitLineEnum.Cut)
                .Build();
        }

        private async System.Threading.Tasks.Task Print()
        {
            var pages = request.Images
                .Select(image => RasterImageSource.FromAbstractBitmap(bitmapFactory.FromBytes(PrintRequest.ImageBytes(image))))
                .ToList();
            var config = BuildConfig(pages.Count, Math.Max(1, request.Copies), request.DieCut, Cropmark, PrintMode);
            var run = new PovxPrintRun(request.Target, request.Material, config, pages);
            await navigationService.Close(this);
            await navigationService.Navigate<PrintingProcessDialogViewModel, PrintRun>(run);
        }
    }
}
