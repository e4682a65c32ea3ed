/*
 * Connects to a simulated printer and checks the app's query and setting calls. Each setter's
 * value is read back through the app and also from the device's own fields. The read-only queries
 * must return the device's values parsed into numbers, strings and enums. Feeding paper must
 * change the reported material left.
 */
using System.Threading.Tasks;
using LanroTor.Core.Printers.Responses;
using Xunit;

namespace LanroTor.Droid.Tests
{
    public class QueryTests
    {
        [Fact]
        public async Task SettingsWrittenAndReadBack_QueriesParsedFromThePrinter()
        {
            var device = Host.Printer();
            var printer = Host.AppPrinter(device);
            await Host.Connect(printer, device);

            Assert.True(await printer.SetAutoPowerOffTimeAsync(600));
            Assert.Equal(600, await printer.GetAutoPowerOffTimeAsync());
            Assert.True(await printer.SetFeedFixedPaperLengthAsync(250));
            Assert.Equal(250, await printer.GetFixedFeedPaperLengthAsync());
            // Checking the device fields as well shows that the settings reached the printer and
            // not only the app.
            Assert.Equal((600, 250), (device.AutoPowerOffTime, device.FixedFeedLength));

            Assert.Equal("LT24120042", await printer.GetSerialNumberAsync());
            Assert.Equal("TMGO01", await printer.GetModelNameAsync());
            Assert.Equal("3000100", await printer.GetModelNumberAsync());
            Assert.Equal("20240315", await printer.GetFactoryTimeAsync());
            Assert.Equal(42 * 10000, await printer.GetTotalRunningHoursAsync());
            Assert.Equal(80, await printer.LiPowerPercentAsync());
            Assert.Equal(MaterialColorEnum.White, await printer.GetPaperColorAsync());
            var left = await printer.GetMaterialRemainingStateAsync();
            Assert.Equal((MaterialTypeEnum.Consecutive, 8000), (left.MaterialType, left.MaterialLeft));

            // The feed and the cut are also checked on the device's counters. The material left
            // read afterwards must drop from 8000 to 7990.
            Assert.True(await printer.FeedPaperAsync(80));
            Assert.True(await printer.CutPaperAsync());
            Assert.Equal((80, 1), (device.FedColumns, device.Cuts));
            Assert.Equal(7990, (await printer.GetMaterialRemainingStateAsync()).MaterialLeft);
            printer.ConnectionManager.Disconnect(false);
            AndroidHost.Radio.SimulatedRadio.Unregister(device);
        }
    }
}
