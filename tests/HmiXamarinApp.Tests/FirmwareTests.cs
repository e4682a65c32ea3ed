using System.IO;
using Xunit;

namespace HmiXamarinApp.Tests
{
    public class FirmwareTests
    {
        /// <summary>
        /// A data server folder with a LanroTor firmware file of version 2.5: 00 01, offset 48,
        /// length, version at bytes 14-15, the firmware from byte 48.
        /// </summary>
        private static string Server()
        {
            var folder = Path.Combine(Path.GetTempPath(), "firmware-server-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "firmware"));
            var file = new byte[48 + 5000];
            file[1] = 0x01;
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
    }
}
