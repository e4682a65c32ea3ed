using System;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs
{
    /// <summary>
    /// A dialog with a message and one or two buttons. It answers true for the accepting button,
    /// false for the declining one and null when it is dismissed.
    /// </summary>
    public class InformationDialogViewModel : MvxViewModel<InformationDialogParameter, bool?>
    {
        private readonly IMvxNavigationService navigationService;
        private InformationDialogParameter parameter = new InformationDialogParameter();

        public InformationDialogViewModel(IMvxNavigationService navigationService)
        {
            this.navigationService = navigationService;
            AcceptCommand = new MvxAsyncCommand(() => Answer(true));
            DeclineCommand = new MvxAsyncCommand(() => Answer(false));
        }

        public string Title => parameter.Title;

        public string Message => parameter.Message;

        public string Details => parameter.Details;

        public bool HasDetails => !string.IsNullOrEmpty(parameter.Details);

        public string AcceptButtonText => parameter.AcceptButtonText;

        public string DeclineButtonText => parameter.DeclineButtonText;

        /// <summary>
        /// True when the dialog shows the declining button as well.
        /// </summary>
        public bool HasDeclineButton => DialogButtonsStyle != EDialogButtonsStyle.OneButton;

        public EDialogButtonsStyle DialogButtonsStyle => parameter.DialogButtonsStyle;

        /// <summary>
        /// The button every style shows: the accepting one when it is the only one, else the
        /// declining one beside the accepting one.
        /// </summary>
        public string CloseButtonText => HasDeclineButton ? DeclineButtonText : AcceptButtonText;

        public IMvxCommand CloseCommand => HasDeclineButton ? DeclineCommand : AcceptCommand;

        public bool LeftAlignment => parameter.LeftAlignment;

        public IMvxCommand AcceptCommand { get; }

        public IMvxCommand DeclineCommand { get; }

        /// <summary>
        /// Shows the dialog and returns the user's answer: true (accept), false (decline) or null
        /// (dismissed).
        /// </summary>
        public static async Task<bool?> ShowInformationDialog(
            IMvxNavigationService navigationService,
            string title,
            string message,
            string acceptButtonText,
            string declineButtonText,
            string details,
            EDialogButtonsStyle dialogButtonsStyle,
            bool leftAlignment)
        {
            var dialogParameter = new InformationDialogParameter
            {
                Title = title,
                Message = message,
                Details = details,
                AcceptButtonText = acceptButtonText,
                DeclineButtonText = declineButtonText,
                DialogButtonsStyle = dialogButtonsStyle,
                LeftAlignment = leftAlignment,
            };

            try
            {
                return await navigationService.Navigate<InformationDialogViewModel, InformationDialogParameter, bool?>(dialogParameter);
            }
            catch (OperationCanceledException)
            {
                return null;
            }
        }

        public override void Prepare(InformationDialogParameter parameter)
        {
            this.parameter = parameter ?? new InformationDialogParameter();
        }

        private Task Answer(bool answer)
        {
            return navigationService.Close(this, (bool?)answer);
        }
    }
}
