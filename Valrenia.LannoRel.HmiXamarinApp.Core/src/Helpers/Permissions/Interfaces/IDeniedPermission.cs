using System.Threading.Tasks;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Helpers.Permissions.Interfaces
{
    /// <summary>
    /// A permission that the user has denied for good: the features that need it stay unusable
    /// until it is granted in the app's settings.
    /// </summary>
    public interface IDeniedPermission
    {
        /// <summary>
        /// Texts of the "inaccessible functionality" dialog: Title, Message, OpenSettings, Cancel,
        /// and a message of its own under the permission's type name.
        /// </summary>
        IMvxLanguageBinder InaccessibleFunctionalityTextSource
            => new MvxLanguageBinder(string.Empty, "InaccessibleFunctionality");

        /// <summary>
        /// Tells the user which functionality is inaccessible and asks whether to enable the
        /// permission in the settings. True when the user chooses to; false when the user declines
        /// or dismisses the dialog.
        /// </summary>
        async Task<bool> ShowInaccessibleFunctionalityDialogAndAskForEnablePermission(IMvxNavigationService navigationService)
        {
            var texts = InaccessibleFunctionalityTextSource;
            var message = texts.GetText(GetType().Name);
            if (string.IsNullOrEmpty(message))
            {
                message = texts.GetText("Message");
            }

            bool? enable = await InformationDialogViewModel.ShowInformationDialog(
                navigationService,
                texts.GetText("Title"),
                message,
                texts.GetText("OpenSettings"),
                texts.GetText("Cancel"),
                null,
                EDialogButtonsStyle.TwoButtons,
                true);

            return enable == true;
        }
    }
}
