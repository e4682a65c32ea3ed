using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using LanroTor.Core.Firmware;
using LanroTor.Core.Printers;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.Enums;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.FirmwareUpdateSteps;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;
using Valrenia.POVX.Printers.Connection;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.PrinterUpdate
{
    /// <summary>
    /// The firmware update of a LanroTor printer, step by step: the firmware installed, the look
    /// for a newer one on the data server (FirmwarePath there), installing it with its progress,
    /// and an alert with the outcome. The screen holds the printer's link while it is open; the
    /// printer restarts in boot mode to take the firmware and back in app mode after it.
    /// </summary>
    public class PrinterFirmwareUpdateViewModel : BaseViewModel, IMvxViewModel<LanrotorAbstractPrinter>
    {
        public const string FirmwarePath = "firmware/lanrotor.bin";

        private static readonly TimeSpan LinkTimeout = TimeSpan.FromSeconds(20);
        private static readonly HttpClient Http = new HttpClient();

        private readonly IMvxNavigationService navigationService;
        private readonly IConnectionToken token;
        private LanrotorAbstractPrinter printer;
        private int installedVersion;
        private byte[] firmware;
        private bool installing;
        private object step;

        public PrinterFirmwareUpdateViewModel(IMvxNavigationService navigationService)
        {
            this.navigationService = navigationService;
            token = new GuidConnectionToken(this);
            CloseCommand = new MvxAsyncCommand(Close, () => !installing);
        }

        /// <summary>
        /// The step shown: InstalledFirmwareModel, CheckingUpdateModel,
        /// InstallingFirmwareProgressModel or AlertView.
        /// </summary>
        public object Step
        {
            get => step;
            private set => SetProperty(ref step, value);
        }

        public string PrinterName => printer?.Name;

        public IMvxCommand CloseCommand { get; }

        /// <summary>
        /// A two-byte firmware version as major.minor.
        /// </summary>
        public static string VersionText(int version)
        {
            return $"{version >> 8}.{version & 0xFF}";
        }

        public void Prepare(LanrotorAbstractPrinter parameter)
        {
            printer = parameter;
        }

        public override async Task Initialize()
        {
            Step = new CheckingUpdateModel(Text("Connecting"));
            // The printer's own connect makes it answer the firmware handshake first, so a printer
            // that restarts in boot mode is not sent app commands.
            printer.StartConnect();
            printer.ConnectionManager.RequestConnection(token);
            if (!await Until(() => printer.ConnectionModule.CanSendData) || !int.TryParse(await printer.GetFirmwareVersionAsync(), out installedVersion))
            {
                Show(new AlertView(AlertViewIcon.ERROR, Text("NotReachable"), Text("Close"), CloseCommand));
                return;
            }

            Show(new InstalledFirmwareModel(printer.Name, VersionText(installedVersion), new MvxAsyncCommand(Check)));
        }

        public override void ViewDestroyed(bool viewFinishing = true)
        {
            if (viewFinishing)
            {
                printer.ConnectionManager.ReleaseConnection(token);
            }

            base.ViewDestroyed(viewFinishing);
        }

        /// <summary>
        /// Offers the data server's firmware when it is newer than the installed one.
        /// </summary>
        private async Task Check()
        {
            Show(new CheckingUpdateModel(Text("Checking")));
            firmware = await Download();
            var client = new FWClient(printer.ConnectionModule);
            client.ParseBin(firmware);
            // FWClient reads the version of a file whose header does not start 00 01, then drops it.
            if (firmware == null || client.FWVerison == 0 || firmware[0] != 0x00 || firmware[1] != 0x01)
            {
                Show(new AlertView(AlertViewIcon.WARNING, Text("NoFirmware"), Text("Close"), CloseCommand));
            }
            else if (client.FWVerison <= installedVersion)
            {
                Show(new AlertView(AlertViewIcon.CORRECT, string.Format(Text("UpToDate"), VersionText(installedVersion)), Text("Close"), CloseCommand));
            }
            else
            {
                Show(new AlertView(AlertViewIcon.WARNING, string.Format(Text("Available"), VersionText(client.FWVerison)),
                    Text("Install"), new MvxAsyncCommand(Install), Text("Cancel"), CloseCommand));
            }
        }

        /// <summary>
        /// Switches the printer to boot mode, waits for it to be back, then writes the firmware.
        /// </summary>
        private async Task Install()
        {
            var progress = new InstallingFirmwareProgressModel(Text("SwitchingToBoot"));
            installing = true;
            CloseCommand.RaiseCanExecuteChanged();
            Show(progress);
            var client = new FWClient(printer.ConnectionModule);
            client.ParseBin(firmware);
            client.ConstructUpdateQueue();
            bool inBoot = false, inApp = false, failed = false;
            client.SwitchBootModeSuccessHandler += (s, c) => inBoot = true;
            client.SwitchAppModeSuccessHandler += (s, c) => inApp = true;
            client.UpdateFailedHandler += (s, c) => failed = true;
            client.UpdateProgressHandler += (s, percent) => MainThread.BeginInvokeOnMainThread(() => progress.Progress = percent);

            // The printer restarts in boot mode: its link drops (the first report still says it can
            // send data) and comes back.
            bool dropped = false, back = false;
            EventHandler<ConnectedEventArgs> onLink = (s, e) =>
            {
                dropped |= !e.IsConnected;
                back |= dropped && e.IsConnected && !e.IsConnectionStateChanging && e.CanSendData;
            };
            printer.ConnectionStatusChanged += onLink;
            try
            {
                await Task.Run(client.StartUpdateAsync);
                if (inBoot && await Until(() => back))
                {
                    MainThread.BeginInvokeOnMainThread(() => progress.Message = Text("Installing"));
                    await Task.Run(client.StartUpdateAsync);
                }
            }
            finally
            {
                printer.ConnectionStatusChanged -= onLink;
                installing = false;
                CloseCommand.RaiseCanExecuteChanged();
            }

            if (inApp && !failed)
            {
                installedVersion = client.FWVerison;
                Show(new AlertView(AlertViewIcon.CORRECT, string.Format(Text("Installed"), VersionText(client.FWVerison)), Text("Close"), CloseCommand));
            }
            else
            {
                LannorelLogger.Instance.Error($"Firmware update of {printer.Address} failed (boot mode: {inBoot})");
                Show(new AlertView(AlertViewIcon.ERROR, Text("Failed"), Text("TryAgain"), new MvxAsyncCommand(Install), Text("Close"), CloseCommand));
            }
        }

        private static async Task<byte[]> Download()
        {
            var server = Environment.GetEnvironmentVariable(DataSynchronizationService.DataServerUrlSetting);
            if (string.IsNullOrEmpty(server))
            {
                return null;
            }

            try
            {
                return await Http.GetByteArrayAsync(new Uri(new Uri(server), FirmwarePath));
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                LannorelLogger.Instance.Error($"Firmware update: no firmware from the data server: {e.Message}");
                return null;
            }
        }

        private static async Task<bool> Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > LinkTimeout)
                {
                    return false;
                }

                await Task.Delay(100);
            }

            return true;
        }

        private void Show(object next)
        {
            MainThread.BeginInvokeOnMainThread(() => Step = next);
        }

        private string Text(string name)
        {
            return TextSource.GetText(name);
        }

        private async Task Close()
        {
            await navigationService.Close(this);
        }
    }
}
