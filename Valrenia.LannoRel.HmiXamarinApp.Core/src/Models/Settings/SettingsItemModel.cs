using System;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Settings
{
    /// <summary>
    /// One settings item of a printer: the value shown (as the printer last gave it, or as the user
    /// typed it) and the command that writes it to the printer and shows the value read back.
    /// </summary>
    public abstract class SettingsItemModel : MvxNotifyPropertyChanged
    {
        private string value;

        protected SettingsItemModel(string value, Func<string, Task<string>> apply)
        {
            this.value = value;
            ApplyCommand = new MvxAsyncCommand(async () => Value = await apply(Value));
        }

        public string Value
        {
            get => value;
            set => SetProperty(ref this.value, value);
        }

        public IMvxCommand ApplyCommand { get; }
    }
}
