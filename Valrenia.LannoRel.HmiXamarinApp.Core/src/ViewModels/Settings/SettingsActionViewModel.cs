/*
 * Prepare looks the printer up by the address it is given, and Initialize then builds the items
 * from values read over a connection it requests under its own token. Initialize polls every 100
 * ms, for up to 30 seconds, until data can be sent. Each item gets a callback that writes the new
 * value, sets Message to Saved or NotSaved and returns the text to show next. The number and
 * language items read that text back from the printer, and the name item returns PrinterName. The
 * token stays held until ViewDestroyed gives it back.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LanroTor.Core.Printers;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.Settings;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Config;
using Valrenia.POVX.Printers.Connection;
using Valrenia.POVX.Storage;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Settings
{
    /// <summary>
    /// The settings items of a printer (the parameter is its address): auto power-off time, fixed
    /// feed length, sensor offset, name and language. While the screen is open the printer is
    /// connected through its connection manager; the values are read from the printer and written
    /// to it through its configuration API (the name is the app's: kept on the printer object and in
    /// the printer storage). Message tells how the last step went.
    /// </summary>
    public class SettingsActionViewModel : MvxViewModel<string>
    {
        private static readonly IMvxLanguageBinder Texts = new MvxLanguageBinder(string.Empty, nameof(SettingsActionViewModel));
        /// <summary>
        /// Upper bound on the wait for CanSendData in Initialize; with the 100 ms delay that is
        /// about 300 polls.
        /// </summary>
        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(30);

        private IPrinter printer;
        /// <summary>
        /// Set only once a connection is requested; while it is non-null, ViewDestroyed still owes
        /// a ReleaseConnection.
        /// </summary>
        private IConnectionToken token;
        private string message;
        private ObservableCollection<object> items = new ObservableCollection<object>();

        public SettingsActionViewModel(IMvxNavigationService navigationService)
        {
            BackCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        /// <summary>
        /// Falls back to the address when the printer has no name, and is null while no printer is
        /// held.
        /// </summary>
        public string PrinterName => printer?.Name ?? printer?.Address;

        public string Message
        {
            get => message;
            private set => SetProperty(ref message, value);
        }

        public ObservableCollection<object> Items
        {
            get => items;
            private set => SetProperty(ref items, value);
        }

        /// <summary>
        /// Leaves the settings items.
        /// </summary>
        public IMvxCommand BackCommand { get; }

        public override void Prepare(string parameter)
        {
            printer = Mvx.IoCProvider.Resolve<IHMIApplication>().PrinterManager.FindPrinterByAddress(parameter);
        }

        public override async Task Initialize()
        {
            // Printers without this config API get no items and no connection is requested, so
            // token stays null.
            if (printer is not IPov2AsyncConfigApi api)
            {
                Message = Texts.GetText("NoSettings");
                return;
            }

            Message = Texts.GetText("Connecting");
            token = new GuidConnectionToken(this);
            printer.ConnectionManager.RequestConnection(token);
            var watch = Stopwatch.StartNew();
            // When the timeout passes the loop just ends, and the check below turns that into
            // NotConnected.
            while (!printer.ConnectionManager.CanSendData && watch.Elapsed < ConnectTimeout)
            {
                await Task.Delay(100);
            }

            try
            {
                // Lanrotor printers also need a completed handshake, which is only attempted once
                // data can be sent; other printers only need CanSendData.
                if (!printer.ConnectionManager.CanSendData || (printer is LanrotorAbstractPrinter lanrotor && !await lanrotor.EnsureHandshakeAsync()))
                {
                    Message = Texts.GetText("NotConnected");
                    return;
                }

                // The Invalid entry of the language restriction is never offered as a choice.
                var languages = Pov2Config.LanguageRestriction.Options.Where(language => language != nameof(LanguageEnum.Invalid)).ToList();
                // Every reading is awaited before Items is assigned, so a failure in any one read
                // leaves Items empty and ends in the catch below.
                Items = new ObservableCollection<object>
                {
                    new AutoOffSettingsModel(Text(await api.GetAutoPowerOffTimeAsync()), value => Write(value, api.SetAutoPowerOffTimeAsync, api.GetAutoPowerOffTimeAsync)),
                    new FeedLengthSettingsModel(Text(await api.GetFixedFeedPaperLengthAsync()), value => Write(value, api.SetFeedFixedPaperLengthAsync, api.GetFixedFeedPaperLengthAsync)),
                    new OffsetSettingsModel(Text(await api.GetSensorCalibrationValueAsync()), value => Write(value, api.SetSensorCalibrationValueAsync, api.GetSensorCalibrationValueAsync)),
                    new RenameSettingsModel(PrinterName, Rename),
                    new LanguageSettingsModel(languages, (await api.GetLanguageAsync()).ToString(), value => SetLanguage(api, value)),
                };
                Message = null;
            }
            catch (Exception e)
            {
                LannorelLogger.Instance.Error($"Printer settings of {printer.Address}: {e.Message}");
                Message = Texts.GetText("NotConnected");
            }
        }

        /// <summary>
        /// The connection asked for is given back when the screen goes.
        /// </summary>
        public override void ViewDestroyed(bool viewFinishing = true)
        {
            // Releases only when the view is finishing, not when it is merely recreated. Clearing
            // the token keeps a second call from releasing again.
            if (viewFinishing && token != null)
            {
                printer.ConnectionManager.ReleaseConnection(token);
                token = null;
            }

            base.ViewDestroyed(viewFinishing);
        }

        private static string Text(int value)
        {
            // A negative reading shows as empty text; for example, -1 gives "" and 30 gives "30".
            return value < 0 ? string.Empty : value.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// A number in the current culture (rounded to a whole one) is written; the value the printer
        /// then gives is shown.
        /// </summary>
        private async Task<string> Write(string value, Func<int, Task<bool>> set, Func<Task<int>> get)
        {
            var written = false;
            // For example, "12.6" in an English culture is sent as 13, and "12.5" as 12 because
            // Math.Round rounds halves to even. Text that does not parse sends nothing and reports
            // NotSaved.
            if (double.TryParse(value, NumberStyles.Number, CultureInfo.CurrentCulture, out var number))
            {
                try
                {
                    // A set that throws counts as not written; it is logged, and the read-back
                    // below still runs.
                    written = await set((int)Math.Round(number));
                }
                catch (Exception e)
                {
                    LannorelLogger.Instance.Error($"Printer setting {value}: {e.Message}");
                }
            }

            Message = Texts.GetText(written ? "Saved" : "NotSaved");
            // The printer's value is returned even after a failed write, so the field goes back to
            // what the printer reports.
            return Text(await get());
        }

        private async Task<string> SetLanguage(IPov2AsyncConfigApi api, string value)
        {
            // The set is skipped when the text does not parse as a LanguageEnum name.
            var written = Enum.TryParse<LanguageEnum>(value, out var language) && await api.SetLanguageAsync(language);
            Message = Texts.GetText(written ? "Saved" : "NotSaved");
            return (await api.GetLanguageAsync()).ToString();
        }

        /// <summary>
        /// The name goes to the printer object and to its stored entry.
        /// </summary>
        private async Task<string> Rename(string value)
        {
            var written = false;
            // Only Lanrotor printers can be renamed; a blank name or any other printer writes
            // nothing and reports NotSaved.
            if (!string.IsNullOrWhiteSpace(value) && printer is LanrotorAbstractPrinter lanrotor)
            {
                lanrotor.SetDeviceNameFromStorage(value.Trim());
                // The printer is serialized after the name is set. Written is whatever
                // CreateOrUpdate returns.
                written = await new PrinterConnectorsStorage().Repository.CreateOrUpdate(lanrotor.PrinterSerializer.Serialize(printer));
            }

            Message = Texts.GetText(written ? "Saved" : "NotSaved");
            // PrinterName is a computed property, so its change is raised here by hand for the
            // bindings.
            await RaisePropertyChanged(nameof(PrinterName));
            return PrinterName;
        }
    }
}
