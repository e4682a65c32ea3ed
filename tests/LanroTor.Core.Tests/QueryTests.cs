/*
 * Checks LanrotorAbstractPrinter queries and commands through a SimPrinter over a SimModule. Call
 * maps a name to one query and flattens composite results to text. The query theory feeds a fixed
 * reply and compares the parsed value. The command theory checks the exact frames sent and whether
 * each call counted as answered. Further facts cover refused input and a status update that stores
 * the paper width.
 */
using System.Globalization;
using System.Text;
using LanroTor.Core.Printers;
using LanroTor.Core.Printers.Responses;
using LanroTor.Core.Utils;
using Valrenia.POVX.Printers.Status;
using Xunit;

namespace LanroTor.Core.Tests
{
    public class QueryTests
    {
        private static async Task<object> Call(SimPrinter printer, string call)
        {
            switch (call)
            {
                case "FactoryTime": return await printer.GetFactoryTimeAsync();
                case "ModelNumber": return await printer.GetModelNumberAsync();
                case "FeedLength": return await printer.GetFixedFeedPaperLengthAsync();
                case "PowerOff": return await printer.GetAutoPowerOffTimeAsync();
                case "Firmware": return await printer.GetFirmwareVersionAsync();
                case "Cache": return await printer.GetCacheSizeAsync();
                case "Calibration": return await printer.GetSensorCalibrationValueAsync();
                case "Article": return await printer.GetMaterialArticleNumberAsync();
                case "RunningHours": return await printer.GetTotalRunningHoursAsync();
                case "TotalLength": return await printer.GetTotalLengthAsync();
                case "AAVoltage": return await printer.AAVoltageAsync();
                case "AAPercent": return await printer.AAPowerPercentAsync();
                case "PaperColor": return await printer.GetPaperColorAsync();
                // Composite results are joined into one string so the theory can compare them as
                // text.
                case "Remaining": var left = await printer.GetMaterialRemainingStateAsync(); return left.MaterialType + ":" + left.MaterialLeft;
                case "Width": return await printer.GetPaperWidthAsync();
                case "Status": var s = await printer.GetMaterialStatusAsync(); return s.CabinOpen + "," + s.NoMaterial + "," + s.LowBattery;
                case "MaterialInfo": return await printer.GetMaterialInfoAsync(MaterialInfoEnum.DIECUT_START_POS_ADDR);
                default: throw new ArgumentException(call);
            }
        }

        /// <summary>
        /// Worked cases show the parsing rules. GZ 0120 gives 120, but a two-digit 12 or no reply
        /// gives -1. DH 3 gives 3000, and 0 gives -1. The DB bytes 0x01 and 0x10 give 1 × 256 + 16
        /// = 272. PS 0012 and 0005 give 12.05. DT with a final field of 0 turns 0500 into
        /// Consecutive:5000, and with 1 gives GeneralDieCutting:500.
        /// </summary>
        [Theory]
        [InlineData("FactoryTime", "{PC;2023,05,17|}", "20230517")]
        [InlineData("ModelNumber", "{PB;X123,4567|}", "1234567")]
        [InlineData("FeedLength", "{GZ;0120|}", "120")]
        [InlineData("FeedLength", "{GZ;12|}", "-1")]
        [InlineData("FeedLength", null, "-1")]
        [InlineData("PowerOff", "{GT;0030|}", "30")]
        [InlineData("Firmware", "{DB;\x01,\x10|}", "272")]
        [InlineData("Cache", "{DH;3|}", "3000")]
        [InlineData("Cache", "{DH;0|}", "-1")]
        [InlineData("Calibration", "{GO;42|}", "42")]
        [InlineData("Calibration", "{GO;x2|}", "-1")]
        [InlineData("Article", "{GA;1234567|}", "1234567")]
        [InlineData("RunningHours", "{PT;00,12:34:56|}", "123456")]
        [InlineData("TotalLength", "{PS;\x00,0012,3456,00|}", "123456")]
        [InlineData("AAVoltage", "{PS;\x0A,0012,0005,80|}", "12.05")]
        [InlineData("AAPercent", "{PS;\x0A,0012,0005,80|}", "80")]
        [InlineData("PaperColor", "{DT;0500,03,00,1|}", "Red")]
        [InlineData("PaperColor", "{DT;0500,99,00,1|}", "Undefined")]
        [InlineData("Remaining", "{DT;0500,03,00,1|}", "GeneralDieCutting:500")]
        [InlineData("Remaining", "{DT;0500,03,00,0|}", "Consecutive:5000")]
        [InlineData("Width", "{DS;\x02,\x00,\x00\x00\x00\x00,\x00\x00,\x03\xC0|}", "12")]
        [InlineData("Width", "{DS;\x0D,\x00,\x00\x00\x00\x00,\x00\x00,\x00\x00|}", "16")]
        [InlineData("Status", "{DS;\x02,\x26,\x00\x00\x00\x00,\x00\x00,\x00\x00|}", "True,True,True")]
        [InlineData("MaterialInfo", "{PI;0044,0001|}", "300")]
        public async Task Queries_ParseTheirReplies(string call, string reply, string expected)
        {
            var module = new SimModule();
            // For a non-DS reply, DS frames still get module.Ds(0, 0), and a PI frame with '1' at
            // data index 7 gets a fixed PI reply. The test reply goes to every other command. A DS
            // reply goes to every command, and a null reply leaves each command unanswered.
            if (reply != null && !reply.StartsWith("{DS"))
                module.Reply = c => c.Name == "DS" ? module.Ds(0, 0) : Encoding.Latin1.GetBytes(c.Name == "PI" && c.Data[7] == (byte)'1' ? "{PI;0001,0000|}" : reply);
            else if (reply != null)
                module.Reply = c => Encoding.Latin1.GetBytes(reply);
            else
                module.Reply = c => null;

            object result = await Call(new SimPrinter(module), call);

            // InvariantCulture keeps decimal results such as 12.05 printed with a dot whatever the
            // machine's culture.
            Assert.Equal(expected, Convert.ToString(result, CultureInfo.InvariantCulture));
        }

        [Fact]
        public async Task ShortReply_Throws()
        {
            // A DS frame with no fields cannot be parsed, so the width query throws a
            // LanrotorException.
            var module = new SimModule { Reply = c => Encoding.ASCII.GetBytes("{DS;|}") };

            await Assert.ThrowsAsync<LanrotorException>(() => new SimPrinter(module).GetPaperWidthAsync());
        }

        /// <summary>
        /// Each frame is compared exactly. Feed341 splits 341 into 03 and 41, and the fixed feed
        /// and power-off values are padded to four digits. Calibration100 sends nothing and returns
        /// false, so 100 is refused before any frame is built.
        /// </summary>
        [Theory]
        [InlineData("Feed341", "{MP;03,41|}", true)]
        [InlineData("FixedFeed120", "{SZ;0120|}", true)]
        [InlineData("PowerOff30", "{ST;0030|}", true)]
        [InlineData("TestGrid", "{PD;01|}", true)]
        [InlineData("Calibration42", "{DO;42|}", true)]
        [InlineData("Calibration100", "", false)]
        [InlineData("LiHours", "{PT;02|}", true)]
        [InlineData("LiVoltage", "{PS;\x0B|}", true)]
        [InlineData("Handshake", "{WO;\x00,\x02|}", true)]
        [InlineData("Cut", "{XT|}", true)]
        public async Task Commands_SendTheirFrames(string call, string frame, bool answered)
        {
            // Every command gets an answer named after itself with a long zero field, so the
            // answered flag depends on the call and not on a missing reply.
            var module = new SimModule { Reply = c => Encoding.ASCII.GetBytes("{" + c.Name + ";00000000000000000000|}") };
            var printer = new SimPrinter(module);

            object result;
            switch (call)
            {
                case "Feed341": result = await printer.FeedPaperAsync(341); break;
                case "FixedFeed120": result = await printer.SetFeedFixedPaperLengthAsync(120); break;
                case "PowerOff30": result = await printer.SetAutoPowerOffTimeAsync(30); break;
                case "TestGrid": result = await printer.TestPrintAsync(TestGraphEnum.Grid); break;
                case "Calibration42": result = await printer.SetSensorCalibrationValueAsync(42); break;
                case "Calibration100": result = await printer.SetSensorCalibrationValueAsync(100); break;
                // These two queries return data, so only the frame they send is checked and result
                // is simply set to true.
                case "LiHours": await printer.GetLiPowerRunningHoursAsync(); result = true; break;
                case "LiVoltage": await printer.LiVoltageAsync(); result = true; break;
                case "Handshake": result = await printer.HandShakeAsync(); break;
                default: result = await printer.CutPaperAsync(); break;
            }

            Assert.Equal(answered, result);
            Assert.Equal(frame, string.Concat(module.Sent.Select(c => Encoding.Latin1.GetString(c.Data))));
        }

        [Fact]
        public async Task FeedLengthOverFourDigits_Throws()
        {
            var module = new SimModule();

            // The value 10000 needs five digits, so the call throws before any frame reaches the
            // module.
            await Assert.ThrowsAsync<LanrotorException>(() => new SimPrinter(module).FeedPaperAsync(10000));
            Assert.Empty(module.Sent);
        }
    
        [Fact]
        public async Task StatusRequestUpdate_StoresPaperWidthFromDs()
        {
            var module = new SimModule();
            IStatus status = new SimPrinter(module).GetStatus();
            // RunContinuationsAsynchronously keeps the awaiting test code from running inside the
            // MapUpdated handler.
            var published = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            status.Root.MapUpdated += (s, e) => published.TrySetResult(null);

            // The default DS reply carries type 0x02 and the pair 0x03, 0xC0, the same bytes that
            // the Width query case reads as 12.
            Assert.True(status.RequestUpdate("materials.povx_material.paper_width"));

            // WhenAny with a 5 second delay bounds the wait, and getting the same task back means
            // MapUpdated was raised.
            Assert.Same(published.Task, await Task.WhenAny(published.Task, Task.Delay(5000)));
            var material = (IStatusMap)((IStatusArray)status.Root.Items["materials"]).Items[0];
            Assert.Equal(12f, ((IStatusField)material.Items["paper_width"]).Value.Value);
        }
    }
}
