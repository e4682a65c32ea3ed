/*
 * Lets the user type a text and closes with that text on OK, or with null on cancel. Prepare
 * copies the initial text into the backing field before the view binds to it.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs
{
    /// <summary>
    /// A text typed by the user. It answers the text, or null when it is cancelled.
    /// </summary>
    public class InputTextDialogViewModel : MvxViewModel<InputTextDialogParameter, string>
    {
        private InputTextDialogParameter parameter = new InputTextDialogParameter();
        private string text;

        public InputTextDialogViewModel(IMvxNavigationService navigationService)
        {
            // Answers Text as it stands, which may be empty or have spaces around it.
            OkCommand = new MvxAsyncCommand(() => navigationService.Close(this, Text));
            CancelCommand = new MvxAsyncCommand(() => navigationService.Close(this, null));
        }

        public string Title => parameter.Title;

        public string Hint => parameter.Hint;

        public string Text
        {
            get => text;
            set => SetProperty(ref text, value);
        }

        public IMvxCommand OkCommand { get; }

        public IMvxCommand CancelCommand { get; }

        public override void Prepare(InputTextDialogParameter parameter)
        {
            this.parameter = parameter ?? new InputTextDialogParameter();
            // Set through the field rather than Text, so no change notification is raised while
            // preparing.
            text = this.parameter.Text;
        }
    }
}
