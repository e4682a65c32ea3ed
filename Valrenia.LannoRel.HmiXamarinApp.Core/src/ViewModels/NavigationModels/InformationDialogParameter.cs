using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels
{
    /// <summary>
    /// Texts and layout of an information dialog.
    /// </summary>
    public class InformationDialogParameter
    {
        public string Title { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Further text under the message; none when null.
        /// </summary>
        public string Details { get; set; }

        public string AcceptButtonText { get; set; }

        public string DeclineButtonText { get; set; }

        public EDialogButtonsStyle DialogButtonsStyle { get; set; }

        public bool LeftAlignment { get; set; }
    }
}
