using Valrenia.LannoRel.HmiXamarinApp.Core.Enums;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// The print options of a POVX printer.
    /// </summary>
    public class PrintPovxViewModel : BaseViewModel
    {
        private CorpmarkEnum cropmark = CorpmarkEnum.Short;
        private PrintModeEnum printMode = PrintModeEnum.ZxP;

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
    }
}
