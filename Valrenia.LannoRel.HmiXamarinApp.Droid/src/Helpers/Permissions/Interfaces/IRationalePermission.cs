/*
 * Gives permission classes a default dialog that explains why a permission is needed and asks
 * whether to request it again. Its texts come from localization, keyed by the implementing class
 * name plus "Rationale".
 */
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Helpers.Permissions.Interfaces
{
    public interface IRationalePermission
    {
        /// <summary>
        /// For Camera, the text type key becomes "CameraRationale", with the entries Title,
        /// Message, Allow and Deny.
        /// </summary>
        IMvxLanguageBinder TextSource
            => new MvxLanguageBinder(string.Empty, GetType().Name + "Rationale");

        private string Title => TextSource.GetText("Title");

        private string Message => TextSource.GetText("Message");

        private string Allow => TextSource.GetText("Allow");

        private string Deny => TextSource.GetText("Deny");

        public async Task<bool> ReaskPermissionWithRationale(IMvxNavigationService navigationService)
        {
            // With no title and no message configured, no dialog is shown and the answer counts as
            // "don't ask again".
            if (string.IsNullOrEmpty(Title) && string.IsNullOrEmpty(Message))
            {
                return false;
            }

            bool? shouldAskAgain = await InformationDialogViewModel.ShowInformationDialog(
                navigationService, 
                Title, 
                Message, 
                Allow, 
                Deny, 
                null, 
                Core.ViewModels.Dialogs.EDialogButtonsStyle.TwoButtons, true);

            // A null result, such as a dismissed dialog, counts as a refusal.
            return shouldAskAgain != null && shouldAskAgain.Value;
        }
    }
}
