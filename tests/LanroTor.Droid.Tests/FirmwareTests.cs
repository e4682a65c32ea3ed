/*
 * Flashes a generated firmware image through FWClient over a simulated printer in two passes. The
 * first StartUpdateAsync switches the printer to boot mode, after which the link drops and comes
 * back. The second pass sends the data and returns the printer to app mode. The device refuses one
 * package, and the update must resend it without failing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanroTor.Core.Firmware;
using Valrenia.POVX.Printers.Connection;
using Xunit;

namespace LanroTor.Droid.Tests
{
    public class FirmwareTests
    {
        /// <summary>A firmware file: 00 01, offset, length, version 0x0205 at bytes 14-15, data from byte 48.</summary>
        private static byte[] FirmwareFile(int dataLength)
        {
            // Data starts at byte 48, matching the offset stored in byte 5. dataLength is written
            // big-endian into bytes 8 and 9, so 3000 gives 0x0B and 0xB8.
            var file = new byte[48 + dataLength];
            file[1] = 0x01;
            file[5] = 48;
            file[8] = (byte)(dataLength >> 8);
            file[9] = (byte)dataLength;
            file[14] = 0x02;
            file[15] = 0x05;
            // The fill i * 7, truncated to a byte, keeps the data non-uniform, so comparing the
            // flashed bytes catches packages that were skipped or misordered.
            for (int i = 48; i < file.Length; i++) file[i] = (byte)(i * 7);
            return file;
        }

        [Fact]
        public async Task FirmwareFile_FlashedOverTheBleModule_WithProgressAndARefusedPackageSentAgain()
        {
            var device = Host.Printer();
            // The device refuses one package. The test later expects exactly one invalid 0x0A
            // frame, and no failure.
            device.RefusePackages = 1;
            var printer = Host.AppPrinter(device);
            printer.StartConnect();
            await Host.Until(() => printer.ConnectionModule.CanSendData && device.Frames.Any(f => f.Name == "WO"), "the printer's handshake");
            var client = new FWClient(printer.ConnectionModule);
            // The update holds the link: the connection manager reconnects whenever it drops.
            printer.ConnectionManager.RequestConnection(new GuidConnectionToken(client));

            var file = FirmwareFile(3000);
            // ParseBin reads the header before ConstructUpdateQueue builds the packages. The
            // handlers are attached before the first StartUpdateAsync so that no event is missed.
            client.ParseBin(file);
            client.ConstructUpdateQueue();
            var progress = new List<int>();
            bool toBoot = false, toApp = false, failed = false;
            client.SwitchBootModeSuccessHandler += (s, c) => toBoot = true;
            client.SwitchAppModeSuccessHandler += (s, c) => toApp = true;
            client.UpdateFailedHandler += (s, c) => failed = true;
            client.UpdateProgressHandler += (s, p) => progress.Add(p);

            // Kept so the test can tell the link made after the boot-mode restart from this one.
            var appLink = device.Links.Single();
            await client.StartUpdateAsync();
            Assert.True(toBoot);
            Assert.True(device.BootMode);
            // The printer restarts in boot mode and the link comes back.
            await Host.Until(() => device.Links.Count == 1 && device.Links[0] != appLink && printer.ConnectionModule.CanSendData, "the reconnection");

            await client.StartUpdateAsync();
            Assert.False(failed);
            Assert.True(toApp);
            Assert.Equal(new[] { 50, 100 }, progress);
            Assert.Equal(file.Skip(48), device.FlashedFirmware);
            Assert.Equal(0x0205, device.FirmwareVersion);
            // Assert.Single fails if more than one invalid 0x0A frame arrived, so the refused
            // package was sent wrongly exactly once.
            Assert.Single(device.Frames, f => f.FirmwareCommand == 0x0A && !f.Valid);
            // In boot mode the printer got firmware frames only, and the connection reports no error.
            Assert.DoesNotContain(device.Frames.SkipWhile(f => f.FirmwareCommand != 0x0F), f => f.Name == "WO");
            Assert.Null(printer.ConnectionManager.ConnectionErrorState);
            printer.ConnectionManager.Disconnect(false);
            AndroidHost.Radio.SimulatedRadio.Unregister(device);
        }
    }
}
