using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Settings
{
    /// <summary>
    /// The settings items of the current printer.
    /// </summary>
    public class SettingsActionViewModel : BaseViewModel
    {
        public SettingsActionViewModel(IMvxNavigationService navigationService)
        {
            BackCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        /// <summary>
        /// Leaves the settings items.
        /// </summary>
        public IMvxCommand BackCommand { get; }
    }
}
