using MvvmCross.Localization;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess.PrintingErrors.Common
{
    /// <summary>
    /// The error that interrupted a print, with its message for the user.
    /// </summary>
    public class PrintingError
    {
        public PrintingError(EPrintingError errorValue)
        {
            ErrorValue = errorValue;
        }

        public EPrintingError ErrorValue { get; }

        /// <summary>
        /// The error's message (texts "PrintingErrors", by error name); a "{0}" in it stands for
        /// the material's name.
        /// </summary>
        public string ToMessage(string materialName)
        {
            var text = new MvxLanguageBinder(string.Empty, "PrintingErrors").GetText(ErrorValue.ToString());
            if (string.IsNullOrEmpty(text))
            {
                return ErrorValue.ToString();
            }

            return string.Format(text, materialName ?? string.Empty);
        }
    }
}
