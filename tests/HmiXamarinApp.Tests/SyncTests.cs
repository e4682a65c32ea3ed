/*
 * Tests the data update offer against a local folder passed as --data-server. Server builds a
 * version file and a zipped package holding one extra material and a marked index page. The tests
 * accept, decline or break the update, then check data.version, the installed index page on disk
 * and the screen. A separate theory calls DataSynchronizationService.IsNewer directly.
 */
using System;
using System.IO;
using System.IO.Compression;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Xunit;

namespace HmiXamarinApp.Tests
{
    public class SyncTests
    {
        /// <summary>
        /// This material exists only in the package's catalog script, so seeing it on screen shows
        /// that the new catalog reached the page.
        /// </summary>
        private const string NewMaterial = "Silicone label white 12 mm";
        /// <summary>
        /// This marker is appended to the packaged index.html, so finding it in the installed page
        /// shows that the web content was replaced.
        /// </summary>
        private const string NewPageMark = "<!-- new data -->";

        [Fact]
        public void NewerData_Accepted_ShowsProgressThenDone_AndThePageGetsTheNewCatalog()
        {
            using var app = AppRun.Start("--data-server", Server("2"));
            app.WaitFor("sync_data_accept_button");
            Assert.Contains("Data version 2", app.Screen);

            app.Send("tap sync_data_accept_button");

            app.WaitFor("sync_data_done_close_button");
            Assert.Contains("Data synchronisation: downloading data version 2", app.Logcat);
            Assert.DoesNotContain("SyncDataProgressDialogView", app.Screen);
            Assert.Contains("/update-init-data", app.Screen);
            Assert.Contains(NewMaterial, app.Screen);
            // The installed version is read from data.version in the data folder, which checks
            // what the install wrote to disk.
            Assert.Equal("2", InstalledVersion(app));
            Assert.Contains(NewPageMark, File.ReadAllText(IndexPage(app)));
            Assert.DoesNotContain("Dialog of", app.Send("tap sync_data_done_close_button"));
        }

        [Fact]
        public void NewerData_Declined_LeavesTheData()
        {
            using var app = AppRun.Start("--data-server", Server("2"));
            app.WaitFor("sync_data_decline_button");

            Assert.DoesNotContain("Dialog of", app.Send("tap sync_data_decline_button"));
            Assert.Equal("1", InstalledVersion(app));
            Assert.DoesNotContain(NewMaterial, app.Screen);
        }

        /// <summary>
        /// The package goes missing on the server while the offer is open, or its catalog script
        /// fails halfway through the staged install.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FailedUpdate_ShowsTheError_AndTheOldDataStays(bool packageRemoved)
        {
            // The failing SQL comes after the new material insert, so the script breaks partway.
            // With packageRemoved the zip is deleted only once the offer is on screen, so the
            // offer itself still appears.
            var server = Server("2", packageRemoved ? null : "INSERT INTO no_such_table VALUES (1);");
            using var app = AppRun.Start("--data-server", server);
            app.WaitFor("sync_data_accept_button");
            if (packageRemoved)
            {
                File.Delete(Path.Combine(server, "data", "package.zip"));
            }

            app.Send("tap sync_data_accept_button");

            app.WaitFor("sync_data_error_close_button");
            Assert.Equal("1", InstalledVersion(app));
            // The unmarked index page shows that neither failure left the new web content in
            // place.
            Assert.DoesNotContain(NewPageMark, File.ReadAllText(IndexPage(app)));
            Assert.DoesNotContain(NewMaterial, app.Screen);
            Assert.DoesNotContain("Dialog of", app.Send("tap sync_data_error_close_button"));
        }

        [Fact]
        public void NoNewerData_NoOffer()
        {
            // Equal versions are not newer, so an offer of 1 against the installed 1 must not open
            // the sync dialog.
            using var app = AppRun.Start("--data-server", Server("1"));

            app.WaitFor("Polyester label white 25 mm");
            Assert.DoesNotContain("SyncDataDialogView", app.Screen);
        }

        /// <summary>
        /// Versions are compared part by part as numbers. So 1.10 beats 1.9 even though it sorts
        /// lower as text, while 1.0 equals 1 and so is not newer. An available version of two or
        /// null is not newer in these cases.
        /// </summary>
        [Theory]
        [InlineData("2", "1", true)]
        [InlineData("1.10", "1.9", true)]
        [InlineData("1.0", "1", false)]
        [InlineData("1", "2", false)]
        [InlineData("two", "1", false)]
        [InlineData(null, "1", false)]
        public void NewerVersion_ComparesNumberByNumber(string available, string installed, bool newer)
        {
            Assert.Equal(newer, DataSynchronizationService.IsNewer(available, installed));
        }

        /// <summary>
        /// A data server folder: data/version.txt and data/package.zip holding the shipped catalog
        /// script with one more material (and the extra SQL) and the shipped pages, marked.
        /// </summary>
        private static string Server(string version, string extraSql = null)
        {
            // A fresh GUID-named folder per call keeps tests from sharing or overwriting one
            // server's files.
            var folder = Path.Combine(Path.GetTempPath(), "hmi-data-server-" + Guid.NewGuid().ToString("N"));
            var package = Path.Combine(folder, "package");
            Directory.CreateDirectory(Path.Combine(folder, "data"));
            CopyFolder(Path.Combine(AppContext.BaseDirectory, "SyncPackage"), package);
            // A null extraSql concatenates as an empty string in C#, so by default only the new
            // material row with id 6 is added.
            File.AppendAllText(Path.Combine(package, "catalog.sql"),
                "\nINSERT INTO material (material_id, material_article, material_name, material_prio1, material_prio2, material_text_search, has_matfiles, material_type, size, color__401, color__any) VALUES\n"
                + $"    (6, 'M-600', '{NewMaterial}', 1, 4, 'm600siliconelabelwhite12mm', '0', 301, 12000, 401, 1);\n"
                + extraSql);
            File.AppendAllText(Path.Combine(package, "webcontent", "index.html"), NewPageMark);
            // CreateFromDirectory zips the contents of the package folder, so catalog.sql and
            // webcontent sit at the archive root.
            ZipFile.CreateFromDirectory(package, Path.Combine(folder, "data", "package.zip"));
            File.WriteAllText(Path.Combine(folder, "data", "version.txt"), version + "\n");
            return folder;
        }

        private static void CopyFolder(string source, string target)
        {
            // Only files are listed, so empty folders are not recreated. Each file's folder is
            // created first because File.Copy does not create it.
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(target, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }

        private static string InstalledVersion(AppRun app)
        {
            // Trim drops surrounding whitespace such as a final newline before the comparison with
            // 1 or 2.
            return File.ReadAllText(Path.Combine(app.DataFolder, "home", "Documents", "data.version")).Trim();
        }

        private static string IndexPage(AppRun app)
        {
            return Path.Combine(app.DataFolder, "home", "Documents", "webcontent", "index.html");
        }
    }
}
