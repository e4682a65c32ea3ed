/*
 * Lets the user pick one string from the parameter's list and closes with that string, or with
 * null on cancel. Callers compare the answer with their own list to find out which item was
 * chosen.
 */
using System.Collections.Generic;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.NavigationModels;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs
{
    /// <summary>
    /// A choice from a list. It answers the chosen item, or null when it is cancelled.
    /// </summary>
    public class ListDialogViewModel : MvxViewModel<ListDialogParameter, string>
    {
        private ListDialogParameter parameter = new ListDialogParameter();

        public ListDialogViewModel(IMvxNavigationService navigationService)
        {
            // The tapped item itself is the result, so two equal strings in Items cannot be told
            // apart by the caller.
            SelectCommand = new MvxAsyncCommand<string>(item => navigationService.Close(this, item));
            CancelCommand = new MvxAsyncCommand(() => navigationService.Close(this, null));
        }

        public string Title => parameter.Title;

        public List<string> Items => parameter.Items;

        public IMvxCommand<string> SelectCommand { get; }

        public IMvxCommand CancelCommand { get; }

        public override void Prepare(ListDialogParameter parameter)
        {
            // A missing parameter falls back to a default one, so Title and Items read its default
            // values.
            this.parameter = parameter ?? new ListDialogParameter();
        }
    }
}
