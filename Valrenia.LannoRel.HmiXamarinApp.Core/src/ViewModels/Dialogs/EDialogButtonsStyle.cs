namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs
{
    public enum EDialogButtonsStyle
    {
        /// <summary>
        /// One button, which answers true.
        /// </summary>
        OneButton = 0,

        /// <summary>
        /// An accepting and a declining button.
        /// </summary>
        MultiButton = 1,

        /// <summary>
        /// The same style as MultiButton.
        /// </summary>
        TwoButtons = MultiButton,
    }
}
