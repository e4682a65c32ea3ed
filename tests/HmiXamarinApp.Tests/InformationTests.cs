/*
 * Covers the information side of the app. This includes the storage rationale dialog on a first
 * start at SDK 29, the information list with its about dialog, and the problem report sent as a
 * mail intent. The first tests run a host through AppRun and check its screens, its log and the
 * report file in the data folder. The last test calls the static JobLines helper directly on
 * sample log lines.
 */
using System.IO;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Xunit;

namespace HmiXamarinApp.Tests
{
    public class InformationTests
    {
        /// <summary>
        /// On a first start below Android 11 the app asks for the storage to move old projects; the
        /// denied request brings the rationale dialog, whose answer decides whether it asks again.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RationaleDialog_AnsweredBothWays(bool allow)
        {
            // "--sdk 29" makes the host act as API level 29, which is below Android 11 (API 30),
            // where the storage request is made.
            using var app = AppRun.Start("--sdk", "29");
            app.WaitFor("Permission dialog");

            // Denying the system dialog is what brings up the rationale dialog.
            var rationale = app.Send("deny");
            Assert.Contains("information_dialog_title \"Storage\"", rationale);
            Assert.Contains("information_dialog_accept_button \"Allow\"", rationale);
            Assert.Contains("information_dialog_close_button \"Not now\"", rationale);

            // Allow brings the system dialog back, which the test then allows. Not now closes the
            // dialog without asking again.
            if (allow)
            {
                Assert.Contains("Permission dialog", app.Send("tap information_dialog_accept_button"));
                app.Send("allow");
            }
            else
            {
                Assert.DoesNotContain("Permission dialog", app.Send("tap information_dialog_close_button"));
            }
            app.WaitFor("Polyester label white 25 mm");
            // The logged reason tells the two paths apart. With the permission, migration finds
            // nothing in the fresh data folder; without it, migration stops at the refusal.
            Assert.Contains(allow ? "Stop projects migration: nothing to migrate" : "Stop projects migration: storage permission was declined", app.Logcat);
        }

        [Fact]
        public void InformationList_TellsTheVersions_AndReportsAProblemByMail()
        {
            using var app = AppRun.Start("--grant", "all");
            app.WaitFor("Polyester label white 25 mm");

            var list = app.Send("page {\"route\":\"ws/app/information\",\"data\":{}}");
            Assert.Contains("InformationListView [resumed]", list);
            Assert.Contains("item_information_title \"Data version\"", list);
            // The first item opens the about dialog with the app's version and build; its only
            // button is OK.
            var about = app.Send("tap information_list#0");
            Assert.Contains("information_dialog_message \"Marking 1.0, build 1\"", about);
            Assert.Contains("information_dialog_close_button \"OK\"", about);
            app.Send("tap information_dialog_close_button");

            Assert.Contains("ReportProblemView", app.Send("tap information_list#2"));
            app.Send("type report_problem_description Labels come out blank");
            var mail = app.Send("tap report_problem_send_button");

            Assert.Contains("android.intent.action.SEND", mail);
            Assert.Contains("problem_report", mail);
            // The report is written under home/Documents in the data folder with the view model's
            // file name. It holds the typed description and the installed data version.
            var report = File.ReadAllText(Path.Combine(app.DataFolder, "home", "Documents", ReportProblemViewModel.ReportFileName));
            Assert.Contains("Labels come out blank", report);
            Assert.Contains("Default data: version 1 installed", report);
        }

        [Fact]
        public void LastPrintJob_IsTheLinesOfTheLastJobLogged()
        {
            // Two lines carry the job tag <0042> and one does not. Traced through the asserts:
            // JobLines keeps the text after that tag from the tagged lines, joins it with "\n",
            // and gives an empty string when no line is tagged.
            var log = new[]
            {
                "2026-01-02 10:00:00.0001|DEBUG|POVX|<0042> PrinterJob:: 0042",
                "2026-01-02 10:00:00.0001|DEBUG|POVX|<0042> Printer Address: C0:FF:EE:00:00:01",
                "2026-01-02 10:00:00.0002|DEBUG|POVX|[POVX] discovery goes on",
            };

            Assert.Equal("PrinterJob:: 0042\nPrinter Address: C0:FF:EE:00:00:01", ReportProblemViewModel.JobLines(log));
            Assert.Equal(string.Empty, ReportProblemViewModel.JobLines(new[] { log[2] }));
        }
    }
}
