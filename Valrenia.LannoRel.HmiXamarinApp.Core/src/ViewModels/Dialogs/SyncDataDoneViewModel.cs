/*
 * Shows the completion notice with title, message and button texts looked up by key in the text
 * source; its only action closes the dialog through the navigation service.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs
{
    /// <summary>
    /// A data synchronisation has completed: the new data is installed.
    /// </summary>
    public class SyncDataDoneViewModel : BaseViewModel
    {
        public SyncDataDoneViewModel(IMvxNavigationService navigationService)
        {
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public string Title => TextSource.GetText("Title");

        public string Message => TextSource.GetText("Message");

        public string CloseText => TextSource.GetText("Close");

        public IMvxCommand CloseCommand { get; }
    }
}
