/*
 * Checks that a project file given to the app is copied into the MarkingProjects folder under the
 * app's data folder and shown by the page. It covers a path passed with --view at start and an
 * open command sent to an app that is already running.
 */
using System.IO;
using Xunit;

namespace HmiXamarinApp.Tests
{
    public class ReceivedProjectTests
    {
        [Fact]
        public void ProjectOpenedBeforeTheStart_IsStoredAndOpenedOnceThePageHasLoaded()
        {
            var project = Path.Combine(Path.GetTempPath(), "received-" + Path.GetRandomFileName() + ".mproj");
            File.WriteAllText(project, "first project");

            // The path goes in as a start argument, and the checks wait until /open-project shows
            // on screen.
            using var app = AppRun.Start("--view", project);

            app.WaitFor("/open-project");
            var stored = Path.Combine(app.DataFolder, "home", "Documents", "MarkingProjects", Path.GetFileName(project));
            Assert.Equal("first project", File.ReadAllText(stored));
            Assert.Contains(Path.GetFileName(project), app.Screen);
        }

        [Fact]
        public void ProjectOpenedWhileRunning_IsOpenedAtOnce()
        {
            var project = Path.Combine(Path.GetTempPath(), "running-" + Path.GetRandomFileName() + ".mproj");
            File.WriteAllText(project, "second project");
            using var app = AppRun.Start();
            // Waiting for a catalog material first means the page is up, so the open command below
            // hits the running case.
            app.WaitFor("Polyester label white 25 mm");

            app.Send("open " + project);

            Assert.Contains(Path.GetFileName(project), app.WaitFor("/open-project"));
            Assert.Contains("MainView [resumed]", app.Screen);
        }
    }
}
