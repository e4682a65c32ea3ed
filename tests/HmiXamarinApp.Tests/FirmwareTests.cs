using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using AndroidHost.Radio;
using AndroidHost.Ui;
using LanroTor.Core.Printers;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Xunit;

namespace HmiXamarinApp.Tests
{
    [Collection(nameof(RunningApp))]
    public class FirmwareTests
    {
        private readonly RunningApp running;

        public FirmwareTests(RunningApp running)
        {
            this.running = running;
        }

        /// <summary>
        /// A data server folder with a LanroTor firmware file of version 2.5: the check bytes (00 01), offset 48,
        /// length, version at bytes 14-15, the firmware from byte 48.
        /// </summary>
        private static string Server(byte check0 = 0x00, byte check1 = 0x01)
        {
            var folder = Path.Combine(Path.GetTempPath(), "firmware-server-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "firmware"));
            var file = new byte[48 + 5000];
            file[0] = check0;
            file[1] = check1;
            file[5] = 48;
            file[8] = 5000 >> 8;
            file[9] = 5000 & 0xFF;
            file[14] = 0x02;
            file[15] = 0x05;
            for (var i = 48; i < file.Length; i++)
            {
                file[i] = (byte)(i * 7);
            }
            File.WriteAllBytes(Path.Combine(folder, "firmware", "lanrotor.bin"), file);
            return folder;
        }

        private const string Open = "page {\"route\":\"ws/printer/firmware-update\",\"data\":{\"printer\":\"C0:FF:EE:00:02:01\"}}";

        [Fact]
        public void FirmwareUpdate_RunsToItsEnd_AndThePrinterHasTheNewFirmware()
        {
            using var app = PrintingTests.WithPrinter("C0:FF:EE:00:02:01", "--data-server", Server());

            app.Send(Open);
            Assert.Contains("printer_update_installed_version \"1.16\"", app.WaitFor("printer_update_check_button"));
            app.Send("tap printer_update_check_button");
            var offer = app.WaitFor("Firmware 2.5 is available");
            Assert.Contains("image=drawable/ic_alert_warning", offer);

            app.Send("tap printer_update_alert_primary_button");
            Assert.Contains("printer_update_installing_percent", app.Screen);
            var done = app.WaitFor("Firmware 2.5 is installed.", 60);
            Assert.Contains("image=drawable/ic_alert_correct", done);

            app.Send("tap printer_update_close_button");
            app.Send(Open);
            Assert.Contains("printer_update_installed_version \"2.5\"", app.WaitFor("printer_update_check_button", 30));
        }

        [Fact]
        public void FirmwareFile_RefusedForItsHeader_IsNoFirmware()
        {
            using var app = PrintingTests.WithPrinter("C0:FF:EE:00:02:01", "--data-server", Server(0xAB, 0xCD));

            app.Send(Open);
            app.WaitFor("printer_update_check_button");
            app.Send("tap printer_update_check_button");
            var screen = app.WaitFor("No firmware for this printer could be found.");
            Assert.Contains("No firmware for this printer could be found.", screen);
            Assert.DoesNotContain("Install", screen);
        }

        /// <summary>
        /// The printer takes a second and a half to restart in boot mode. The first report of the drop still says the
        /// link can send data, and here it lasts (a listener of the link takes its time) until the update sends again
        /// or a second has passed; a package sent then goes out once the drop has been handled, as when the update
        /// starts just before the link is released. A connect to the restarting printer fails within 200 ms. The
        /// firmware goes in once the link is back.
        /// </summary>
        [Fact]
        public void FirmwareUpdate_WaitsForTheLinkBack_WhenTheDropStillReportsData()
        {
            var device = (SimulatedBleDevice)SimulatedRadio.Find(RunningApp.Printer);
            using var server = DataServer.DataServer.Start(Server());
            Environment.SetEnvironmentVariable(DataSynchronizationService.DataServerUrlSetting, server.Url.ToString());
            LanrotorAbstractPrinter printer = null;
            for (var i = 0; i < 200 && (printer = running.Resolve<IHMIApplication>().PrinterManager.FindPrinterByAddress(RunningApp.Printer) as LanrotorAbstractPrinter) == null; i++)
            {
                Thread.Sleep(100);
            }
            var module = printer.ConnectionModule;
            bool dropped = false, holding = false;
            var sending = new ManualResetEventSlim();
            var dropHandled = new ManualResetEventSlim();
            module.ConnectionStatusChanged += (s, e) =>
            {
                if (!e.IsConnected && e.CanSendData && !dropped)
                {
                    dropped = holding = true;
                    device.Connectable = false;
                    Task.Delay(1500).ContinueWith(_ => device.Connectable = true);
                    sending.Wait(1000);
                    holding = false;
                }
                else if (dropped && !e.CanSendData)
                {
                    dropHandled.Set();
                }
            };
            module.BusyStatusChanged += (s, e) =>
            {
                if (holding && module.IsBusy && new StackTrace().ToString().Contains(nameof(module.SendFWPackageAsync)))
                {
                    sending.Set();
                    dropHandled.Wait(5000);
                }
            };

            var connectTimeout = SimulatedRadio.ConnectTimeoutMs;
            SimulatedRadio.ConnectTimeoutMs = 200;
            try
            {
                Input.RunPageScript("window.pushToNative({\"route\":\"ws/printer/firmware-update\",\"data\":{\"printer\":\"" + RunningApp.Printer + "\"}});");
                Assert.True(WaitFor("printer_update_check_button"));
                Input.Tap("printer_update_check_button");
                Assert.True(WaitFor("Firmware 2.5 is available"));
                // The printer's own handshake, a second after the link is up, is over before the install.
                Thread.Sleep(2000);
                Input.Tap("printer_update_alert_primary_button");
                Assert.True(WaitFor("Firmware 2.5 is installed.", 60));
                Input.Tap("printer_update_close_button");
            }
            finally
            {
                SimulatedRadio.ConnectTimeoutMs = connectTimeout;
                Environment.SetEnvironmentVariable(DataSynchronizationService.DataServerUrlSetting, null);
            }
        }

        private bool WaitFor(string text, int seconds = 20)
        {
            for (var until = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < until; Thread.Sleep(200))
            {
                if (running.Screen().Contains(text))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
