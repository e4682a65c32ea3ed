/*
 * Checks the bridge between the web page and native code. It covers the native back route, a
 * malformed page message, and links that either start another app through an intent or load in the
 * page itself. Each test starts a host with AppRun, sends "page" or "link" commands, and reads the
 * answers from the printed screen.
 */
using System.IO;
using Xunit;

namespace HmiXamarinApp.Tests
{
    public class JSBridgeTests
    {
        private const string NativeBack = "page {\"route\":\"ws/project/native-back\",\"data\":{}}";

        [Fact]
        public void NativeBack_GoesBackInThePage_ThenClosesTheApp()
        {
            var project = Path.Combine(Path.GetTempPath(), "bridge-" + Path.GetRandomFileName() + ".mproj");
            File.WriteAllText(project, "project");
            // "--view" with a project file starts the host straight on that project, which the
            // page is told about as /open-project.
            using var app = AppRun.Start("--view", project);
            app.WaitFor("/open-project");

            // The first native back is passed to the page as /back while MainView stays. The
            // second one leaves no activity, which is how the app closes.
            app.Send(NativeBack);
            Assert.Contains("{\"route\":\"/back\"", app.WaitFor("\"/back\""));
            Assert.Contains("MainView [resumed]", app.Screen);

            Assert.Contains("No activity", app.Send(NativeBack));
        }

        [Fact]
        public void BadJson_IsAnsweredWithBadRequest_AndTheAppKeepsRunning()
        {
            using var app = AppRun.Start();
            app.WaitFor("Polyester label white 25 mm");

            // The payload is a JSON string rather than an object with a route, and it is answered
            // with /bad-request without closing the view.
            app.Send("page \"no container\"");

            Assert.Contains("\"/bad-request\"", app.WaitFor("/bad-request"));
            Assert.Contains("MainView [resumed]", app.Screen);
        }

        [Theory]
        [InlineData("https://example.org/info", "android.intent.action.VIEW", "https://example.org/info")]
        [InlineData("mailto:service@example.org?subject=Hi", "android.intent.action.SEND", "service@example.org")]
        [InlineData("callto:0123456", "android.intent.action.DIAL", "tel:0123456")]
        public void LinksForOtherApps_StartThem(string link, string action, string data)
        {
            using var app = AppRun.Start();
            app.WaitFor("Polyester label white 25 mm");

            // A mailto link becomes SEND with the address, and callto becomes DIAL with a tel:
            // URI. In every case the page stays on index.html.
            var screen = app.Send("link " + link);

            Assert.Contains(action, screen);
            Assert.Contains(data, screen);
            Assert.Contains("index.html", screen);
        }

        [Fact]
        public void OtherLinks_LoadInThePage()
        {
            using var app = AppRun.Start();
            app.WaitFor("Polyester label white 25 mm");
            var editor = "file://" + Path.Combine(app.DataFolder, "home", "Documents", "webcontent", "editor.html");

            // A file URL to the editor page is not handed to another app; it becomes the web
            // view's url.
            Assert.Contains("url=" + editor, app.Send("link " + editor));
        }
    }
}
