/*
 * Runs FWClient firmware updates against a SimModule whose Reply plays the printer. Bin builds an
 * image, and Printer scripts the answer to each command byte. Update attaches the client events to
 * a list, then parses, queues and starts the update in that order. The tests check the raised
 * events, progress, the command bytes sent, and the framing, payload and parameter package of
 * every frame.
 */
using System.Text;
using LanroTor.Core.Commands;
using LanroTor.Core.Firmware;
using Xunit;

namespace LanroTor.Core.Tests
{
    public class FirmwareTests
    {
        private const string Serial = "SN0123456789";

        /// <summary>
        /// The image is a 48-byte header with bytes 0, 1, 14 and 15 set, followed by length payload
        /// bytes that count from 0 to 250 and wrap.
        /// </summary>
        private static byte[] Bin(byte first, byte second, int length)
        {
            var bin = new byte[48 + length];
            bin[0] = first;
            bin[1] = second;
            bin[14] = 0x02;
            bin[15] = 0x05;
            for (int i = 0; i < length; i++)
                bin[48 + i] = (byte)(i % 251);
            return bin;
        }

        /// <summary>The printer side of the flash: boot or app mode handshake, erase, packages (the first one asked again), parameters, back to app.</summary>
        private static SimModule Printer(string mode, int repeats = 1, byte eraseReply = FWCommandConstant.BootApplyOK_CMD)
        {
            var module = new SimModule();
            module.Reply = c =>
            {
                // The command byte sits at index 6 of each frame, the same place where Fw writes
                // it in replies.
                byte cmd = c.Data[6];
                switch (cmd)
                {
                    case FWCommandConstant.WO_CMD: return SimModule.Fw(cmd, "\x01" + mode + Serial + "\x00");
                    case FWCommandConstant.BootModeBoot_CMD: return SimModule.Fw(FWCommandConstant.BootApplyBootOK_CMD, "");
                    case FWCommandConstant.BootApply_CMD: return SimModule.Fw(eraseReply, "");
                    case FWCommandConstant.BootUpdate_CMD:
                        // The lambda captures repeats and counts it down across calls, so the
                        // first repeats package sends get Repeat_CMD and later ones get
                        // BootUpdateOK_CMD.
                        return SimModule.Fw(repeats-- > 0 ? FWCommandConstant.Repeat_CMD : FWCommandConstant.BootUpdateOK_CMD, "");
                    case FWCommandConstant.BootUpdateComp_CMD: return SimModule.Fw(FWCommandConstant.BootUpdateComp_CMD, "");
                    case FWCommandConstant.BootModeAPP_CMD: return SimModule.Fw(FWCommandConstant.BootApplyAPPOK_CMD, "");
                    default: return null;
                }
            };
            return module;
        }

        private static async Task<List<string>> Update(SimModule module, byte[] bin, List<int> progress = null)
        {
            var events = new List<string>();
            var client = new FWClient(module);
            client.SwitchBootModeSuccessHandler += (s, c) => events.Add("boot");
            client.SwitchAppModeSuccessHandler += (s, c) => events.Add("app");
            client.UpdateFailedHandler += (s, c) => events.Add("failed");
            client.UpdateProgressHandler += (s, p) => progress?.Add(p);
            // The handlers are attached before ParseBin, ConstructUpdateQueue and StartUpdateAsync
            // run, so every event raised during the update is recorded.
            client.ParseBin(bin);
            client.ConstructUpdateQueue();
            await client.StartUpdateAsync();
            return events;
        }

        [Fact]
        public async Task BootModeUpdate_FlashesPackagesAndReturnsToApp()
        {
            var module = Printer("BOOT1V");
            var bin = Bin(0x00, 0x01, 3000);
            var progress = new List<int>();

            var events = await Update(module, bin, progress);

            Assert.Equal(new[] { "app" }, events);
            // The 3000 payload bytes go out as two packages, so progress reports 50 then 100. The
            // three equal command bytes are those package sends, with the first package sent twice
            // because of the single Repeat answer.
            Assert.Equal(new[] { 50, 100 }, progress);
            var cmds = module.Sent.Select(c => c.Data[6]).ToArray();
            Assert.Equal(new byte[] { 0x00, 0x09, 0x0A, 0x0A, 0x0A, 0x0B, 0x0E }, cmds);
            foreach (var frame in module.Sent.Select(c => c.Data))
            {
                // Every frame has 11 bytes of overhead: an 8-byte header and a 3-byte trailer. So
                // the 2-byte length at index 2 equals the frame length minus 11, and the byte
                // before the last two is the low byte of the sum of all bytes before it.
                Assert.Equal(frame.Length - 11, (frame[2] << 8) | frame[3]);
                Assert.Equal((byte)frame[..^3].Sum(b => b), frame[^3]);
                Assert.Equal(new byte[] { 0x7B, 0x46 }, frame[..2]);
                Assert.Equal(new byte[] { 0x7C, 0x7D }, frame[^2..]);
            }
            // Sent[2] was the try that got the Repeat answer, so the payloads of Sent[3] and
            // Sent[4] together must be the whole image after its header.
            Assert.Equal(bin[48..], module.Sent[3].Data[8..^3].Concat(module.Sent[4].Data[8..^3]));
            // For 3000 bytes the sum is 11 × 31375 + 28441 = 373566. Its low 16 bits, 0xB33E, give
            // the bytes 0xB3 and 0x3E after 0x02, 0x05 and two zeros.
            int sum = bin[48..].Sum(b => b);
            Assert.Equal(new byte[] { 0x02, 0x05, 0, 0, (byte)(sum >> 8), (byte)sum }.Concat(Encoding.ASCII.GetBytes(Serial)),
                module.Sent[5].Data[8..^3]);
        }

        [Fact]
        public async Task AppModeUpdate_SwitchesToBootMode()
        {
            var module = Printer("GT3000");

            var events = await Update(module, Bin(0x00, 0x01, 100));

            Assert.Equal(new[] { "boot" }, events);
            Assert.Equal(new byte[] { 0x00, 0x0F }, module.Sent.Select(c => c.Data[6]));
        }

        /// <summary>
        /// Five Repeat answers end the update after five sends, even though a sixth would be
        /// answered OK. A failed erase sends no package, and an image starting 0x01 fails before
        /// any package. No case switches back to app mode.
        /// </summary>
        [Theory]
        [InlineData(0x00, 0x01, 5, FWCommandConstant.BootApplyOK_CMD, 5)]
        [InlineData(0x00, 0x01, 0, FWCommandConstant.BootApplyFail_CMD, 0)]
        [InlineData(0x01, 0x01, 0, FWCommandConstant.BootApplyOK_CMD, 0)]
        public async Task FailedUpdate_RaisesUpdateFailed(byte first, byte second, int repeats, byte eraseReply, int packagesSent)
        {
            var module = Printer("BOOT2V", repeats, eraseReply);

            var events = await Update(module, Bin(first, second, 100));

            Assert.Equal(new[] { "failed" }, events);
            Assert.Equal(packagesSent, module.Sent.Count(c => c.Data[6] == FWCommandConstant.BootUpdate_CMD));
            Assert.DoesNotContain(module.Sent, c => c.Data[6] == FWCommandConstant.BootModeAPP_CMD);
        }

        [Fact]
        public async Task Connect_FwHandshakeInAppMode_SendsWoHandshake()
        {
            var module = Printer("GT100");
            var fallback = module.Reply;
            module.Reply = c => c.Name == "WO" ? Encoding.ASCII.GetBytes("{WO;TMGO100,\x01,\x02|}") : fallback(c);
            var printer = new SimPrinter(module);
            printer.StartConnect();

            module.ConnectedCallback(module, EventArgs.Empty);

            // The connect handshake runs asynchronously, so Names is polled every 50 ms for up to
            // 10 seconds until WO has been sent.
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!module.Names.Contains("WO") && DateTime.UtcNow < deadline)
                await Task.Delay(50);
            Assert.Equal(new[] { "FirmWare Update", "WO" }, module.Names);
        }
    }
}
