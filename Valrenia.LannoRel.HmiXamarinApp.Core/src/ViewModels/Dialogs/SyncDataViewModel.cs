/*
 * Presents the update offer with a message built from the service's available and installed data
 * versions, and turns the choice into navigation: both commands close the dialog, and only
 * accepting then broadcasts a message through the messenger.
 */
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Valrenia.LannoRel.HmiXamarinApp.Core.Messenger;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs
{
    /// <summary>
    /// The offer of a newer data version: accepting closes the offer and starts the update (the
    /// main view hears UpdateDataStartMessage); declining only closes it.
    /// </summary>
    public class SyncDataViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IMvxMessenger messenger;
        private readonly IDataSynchronizationService dataSynchronizationService;

        public SyncDataViewModel(IMvxNavigationService navigationService, IMvxMessenger messenger, IDataSynchronizationService dataSynchronizationService)
        {
            this.navigationService = navigationService;
            this.messenger = messenger;
            this.dataSynchronizationService = dataSynchronizationService;
            AcceptCommand = new MvxAsyncCommand(Accept);
            DeclineCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public string Title => TextSource.GetText("Title");

        /// <summary>
        /// The available version fills the text's first placeholder and the installed one its
        /// second; both are read from the service each time Message is read.
        /// </summary>
        public string Message => TextSource.GetText("Message", dataSynchronizationService.AvailableDataVersion, dataSynchronizationService.InstalledDataVersion);

        public string AcceptText => TextSource.GetText("Accept");

        public string DeclineText => TextSource.GetText("Decline");

        public IMvxCommand AcceptCommand { get; }

        public IMvxCommand DeclineCommand { get; }

        private async Task Accept()
        {
            // The message is published only after the close has been awaited, so whatever handles
            // UpdateDataStartMessage starts once the dialog's close has finished.
            await navigationService.Close(this);
            messenger.Publish(new UpdateDataStartMessage(this));
        }
    }
}
