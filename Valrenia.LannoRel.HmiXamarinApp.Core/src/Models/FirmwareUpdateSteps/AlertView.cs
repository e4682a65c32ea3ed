using MvvmCross.Commands;
using Valrenia.LannoRel.HmiXamarinApp.Core.Enums;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.FirmwareUpdateSteps
{
    /// <summary>
    /// Printer firmware update step: a message to the user, with its icon and one or two answers.
    /// </summary>
    public class AlertView
    {
        public AlertView(AlertViewIcon icon, string message, string primaryText, IMvxCommand primaryCommand,
            string secondaryText = null, IMvxCommand secondaryCommand = null)
        {
            Icon = (int)icon;
            Message = message;
            PrimaryText = primaryText;
            PrimaryCommand = primaryCommand;
            SecondaryText = secondaryText;
            SecondaryCommand = secondaryCommand;
        }

        /// <summary>
        /// An AlertViewIcon value, as the icon converter takes it.
        /// </summary>
        public int Icon { get; }

        public string Message { get; }

        public string PrimaryText { get; }

        public IMvxCommand PrimaryCommand { get; }

        public string SecondaryText { get; }

        public IMvxCommand SecondaryCommand { get; }

        public bool HasSecondary => SecondaryCommand != null;
    }
}
