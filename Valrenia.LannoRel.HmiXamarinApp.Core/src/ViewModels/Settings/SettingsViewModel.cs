/*
 * Shows which printer the settings will open, and opens them. Prepare stores the address and
 * subscribes to the printer manager's list changes. FindPrinter runs on prepare, on each appearing
 * and on each list change: it resolves the printer by address, or through EnsureActivePrinter when
 * no address was given. It then refreshes every binding and the settings command's enabled state.
 * The subscription ends when the view finishes.
 */
using System;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.POVX.Printers;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Settings
{
    /// <summary>
    /// The printer settings entry: the printer whose settings it opens, the one of the given
    /// address (else the current printer of the printer manager), followed as printers are found.
    /// </summary>
    public class SettingsViewModel : MvxViewModel<string>
    {
        /// <summary>
        /// The texts of this screen, looked up under the screen's own name.
        /// </summary>
        private static readonly IMvxLanguageBinder Texts = new MvxLanguageBinder(string.Empty, nameof(SettingsViewModel));

        private readonly IMvxNavigationService navigationService;
        private PrinterManager printerManager;
        private string address;
        private IPrinter printer;

        public SettingsViewModel(IMvxNavigationService navigationService)
        {
            this.navigationService = navigationService;
            // Enabled only while HasPrinter is true, since the navigation reads printer.Address.
            PrinterSettingsCommand = new MvxAsyncCommand(
                () => navigationService.Navigate<SettingsActionViewModel, string>(printer.Address),
                () => HasPrinter);
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public bool HasPrinter => printer != null;

        /// <summary>
        /// Shows the printer's name, else its address, else the "NoPrinter" text.
        /// </summary>
        public string PrinterName => printer == null ? Texts.GetText("NoPrinter") : printer.Name ?? printer.Address;

        public string PrinterAddress => printer?.Address;

        public IMvxCommand PrinterSettingsCommand { get; }

        public IMvxCommand CloseCommand { get; }

        public override void Prepare(string parameter)
        {
            address = parameter;
            printerManager = Mvx.IoCProvider.Resolve<IHMIApplication>().PrinterManager;
            // Removed in ViewDestroyed only when the view finishes, so a view rebuilt without
            // finishing keeps this single subscription.
            printerManager.PrinterListChanged += OnPrinterListChanged;
            FindPrinter();
        }

        /// <summary>
        /// The printer is looked up again when the screen shows again (e.g. after a rename).
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();
            FindPrinter();
        }

        public override void ViewDestroyed(bool viewFinishing = true)
        {
            if (viewFinishing)
            {
                printerManager.PrinterListChanged -= OnPrinterListChanged;
            }

            base.ViewDestroyed(viewFinishing);
        }

        private void OnPrinterListChanged(object sender, PrinterListChangedEventArgs e)
        {
            FindPrinter();
        }

        private void FindPrinter()
        {
            // A null or empty address follows the manager's active printer; otherwise the printer
            // is looked up by the given address each time.
            printer = string.IsNullOrEmpty(address) ? printerManager.EnsureActivePrinter() : printerManager.FindPrinterByAddress(address);
            // Every property here derives from printer, so all bindings are refreshed together.
            RaiseAllPropertiesChanged();
            PrinterSettingsCommand.RaiseCanExecuteChanged();
        }
    }
}
