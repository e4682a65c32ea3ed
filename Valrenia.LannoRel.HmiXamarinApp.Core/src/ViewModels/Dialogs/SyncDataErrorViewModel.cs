using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs
{
    /// <summary>
    /// A data synchronisation has failed: the installed data stays as it was.
    /// </summary>
    public class SyncDataErrorViewModel : BaseViewModel
    {
        public SyncDataErrorViewModel(IMvxNavigationService navigationService)
        {
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public string Title => TextSource.GetText("Title");

        public string Message => TextSource.GetText("Message");

        public string CloseText => TextSource.GetText("Close");

        public IMvxCommand CloseCommand { get; }
    }
}
