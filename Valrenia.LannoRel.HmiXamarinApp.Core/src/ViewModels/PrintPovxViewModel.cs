using System;
using System.Linq;
using MvvmCross.Navigation;
using Valrenia.LannoRel.HmiXamarinApp.Core.Enums;
using Valrenia.LannoRel.HmiXamarinApp.Core.Server.Models;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services.Printing;
using Valrenia.POVX.Printers.Data;
using Valrenia.POVX.Printers.Print;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// The print options of a POVX printer: the crop marks between the labels, chosen here, and
    /// the print mode that the page asked for. Printing hands the print to the printing dialog.
    /// </summary>
    public class PrintPovxViewModel : PrintViewModel
    {
        private CorpmarkEnum cropmark = CorpmarkEnum.Short;
        private PrintModeEnum printMode = PrintModeEnum.ZxP;

        public PrintPovxViewModel(IMvxNavigationService navigationService, IAbstractBitmapFactory bitmapFactory)
            : base(navigationService, bitmapFactory)
        {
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

        /// <summary>
        /// The print mode's radio buttons: the one checked chooses its mode.
        /// </summary>
        public bool IsZxP
        {
            get => PrintMode == PrintModeEnum.ZxP;
            set => PrintMode = value ? PrintModeEnum.ZxP : PrintMode;
        }

        public bool IsAddedRepeat
        {
            get => PrintMode == PrintModeEnum.AddedRepeat;
            set => PrintMode = value ? PrintModeEnum.AddedRepeat : PrintMode;
        }

        public bool IsSpreadRepeat
        {
            get => PrintMode == PrintModeEnum.SpreadRepeat;
            set => PrintMode = value ? PrintModeEnum.SpreadRepeat : PrintMode;
        }

        public override void Prepare(PrintRequest parameter)
        {
            base.Prepare(parameter);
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

        protected override PrintRun CreateRun()
        {
            var pages = request.Images
                .Select(image => RasterImageSource.FromAbstractBitmap(bitmapFactory.FromBytes(PrintRequest.ImageBytes(image))))
                .ToList();
            var config = BuildConfig(pages.Count, Copies, request.DieCut, Cropmark, PrintMode);
            return new PovxPrintRun(request.Target, request.Material, config, pages);
        }
    }
}
