/*
 * Builds the information list once, in the constructor: two fixed entries for the app version and
 * the installed data version, one entry for each printer the printer manager holds at that moment,
 * and the problem report last. Each entry made by Item opens a one-button information dialog with
 * its details text, while the report entry closes the list and then navigates to the report
 * screen. Items is assigned only here, so printers found or connected later do not appear until a
 * new list is made.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.Information;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels
{
    /// <summary>
    /// A list of information entries: the app's version, the data version and the printers known,
    /// each telling more in an information dialog, and the problem report.
    /// </summary>
    public class InformationListViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService navigationService;

        public InformationListViewModel(IMvxNavigationService navigationService, IDataSynchronizationService dataSynchronizationService)
        {
            this.navigationService = navigationService;
            var texts = TextSource;
            var version = VersionTracking.CurrentVersion;
            var items = new List<InformationItem>
            {
                Item(texts.GetText("AppVersion"), version,
                    string.Format(texts.GetText("AppVersionDetails"), version, VersionTracking.CurrentBuild)),
                Item(texts.GetText("DataVersion"), dataSynchronizationService.InstalledDataVersion,
                    texts.GetText("DataVersionDetails")),
            };
            // Printer details fill three placeholders: the model's name (an absent model gives an
            // empty name), the connection type, and the localized connected or not-connected text.
            Mvx.IoCProvider.Resolve<IHMIApplication>().PrinterManager.ForEachPrinterDo(printer => items.Add(
                Item(printer.Name, printer.Address, string.Format(texts.GetText("PrinterDetails"), printer.Model?.Name,
                    printer.ConnectionType, printer.IsConnected ? texts.GetText("Connected") : texts.GetText("NotConnected")))));
            items.Add(new InformationItem(texts.GetText("ReportProblem"), null, ReportProblem));
            Items = items;
            OpenItemCommand = new MvxAsyncCommand<InformationItem>(item => item.Open());
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public IReadOnlyList<InformationItem> Items { get; }

        public IMvxCommand OpenItemCommand { get; }

        public IMvxCommand CloseCommand { get; }

        /// <summary>
        /// The report takes the list's place over the main screen.
        /// </summary>
        private async Task ReportProblem()
        {
            await navigationService.Close(this);
            await navigationService.Navigate<ReportProblemViewModel>();
        }

        /// <summary>
        /// The lambda captures the title and details, so the dialog is only built and shown when
        /// the entry is opened, not when the list is made.
        /// </summary>
        private InformationItem Item(string title, string value, string details)
        {
            return new InformationItem(title, value, () => InformationDialogViewModel.ShowInformationDialog(
                navigationService, title, details, TextSource.GetText("Ok"), null, null, EDialogButtonsStyle.OneButton, false));
        }
    }
}
