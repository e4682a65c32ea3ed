/*
 * Starts the app on fresh or reused data folders and checks the first-start work through its
 * screen, log and files. The checks cover default data extraction, migration 1, the projects
 * folder, the page with its catalog, and Bluetooth printer discovery when permission is granted.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace HmiXamarinApp.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task FirstStart_ExtractsData_OpensThePageWithTheCatalog_AndFindsThePrinter()
        {
            using var app = AppRun.Start("--grant", "all", "--lanrotor", "C0:FF:EE:00:00:01");

            app.WaitFor("Polyester label white 25 mm");
            Assert.Contains("MainView [resumed]", app.Screen);
            Assert.Contains("/webcontent//index.html", app.Screen);
            Assert.Contains("\"key\":\"material_type\"", app.Screen);
            Assert.Contains("Default data: extracting", app.Logcat);
            Assert.Contains("Migration 1 ", app.Logcat);
            Assert.True(Directory.Exists(Path.Combine(app.DataFolder, "home", "Documents", "MarkingProjects")));
            // Discovery is logged after the page load, so the log is polled up to 100 times at 100
            // ms, about ten seconds, before the final assert.
            for (var i = 0; i < 100 && !app.Logcat.Contains("Discovered new printer: C0:FF:EE:00:00:01"); i++)
            {
                await Task.Delay(100);
            }
            Assert.Contains("Discovered new printer: C0:FF:EE:00:00:01", app.Logcat);
        }

        [Fact]
        public void SecondStart_UsesTheDataOfTheFirst()
        {
            var data = AppRun.NewDataFolder();
            using (var first = AppRun.StartOn(data))
            {
                first.WaitFor("Polyester label white 25 mm");
            }
            using var second = AppRun.StartOn(data);

            second.WaitFor("Polyester label white 25 mm");
            // Assert.Single fails on zero as well as on two matches, so the extraction and
            // migration 1 must each show exactly once.
            Assert.Single(Regex.Matches(second.Logcat, "Default data: extracting"));
            Assert.Single(Regex.Matches(second.Logcat, "Migration 1 .* applied"));
        }

        [Fact]
        public async Task WithoutBluetoothPermission_DiscoveryWaits()
        {
            using var app = AppRun.Start("--lanrotor", "C0:FF:EE:00:00:02");

            app.WaitFor("Polyester label white 25 mm");
            // There is no --grant here, and the fixed 1.5 second wait gives discovery time to
            // appear if it were not held back.
            await Task.Delay(1500);
            Assert.DoesNotContain("Discovered new printer: C0:FF:EE:00:00:02", app.Logcat);
        }
    }
}
