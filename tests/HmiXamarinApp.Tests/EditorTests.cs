/*
 * Opens a saved project in the editor on a data folder with projects, for both the phone and the
 * tablet idiom. The test then drives the file chooser through a pick and a cancel, recreates the
 * view and checks that the page is still served the project. Finally it goes back to the main view
 * and opens the wizard. The view names differ per idiom and are passed in, so the same steps check
 * both layouts.
 */
using System.IO;
using Xunit;

namespace HmiXamarinApp.Tests
{
    public class EditorTests
    {
        [Theory]
        [InlineData("--phone", "EditorView", "WizardView")]
        [InlineData("--tablet", "LandscapeEditorView", "LandscapeWizardView")]
        public void Editor_FileChooser_ProjectKeptAcrossRecreation_Back_ThenWizard(string idiom, string editor, string wizard)
        {
            using var app = AppRun.StartOn(ProjectsTests.DataWithProjects(out var projects), idiom);
            // Waiting for the material name lets start-up finish before the first page route is
            // sent.
            app.WaitFor("Polyester label white 25 mm");
            var motor = Path.Combine(projects, "Motor.mproj");
            var picture = Path.Combine(app.DataFolder, "picture.png");
            // The file's content does not matter; the test only checks that the chooser hands back
            // its path.
            File.WriteAllText(picture, "png");

            var screen = app.Send("page {\"route\":\"ws/editor/open\",\"data\":{\"projectPath\":\"" + motor + "\"}}");
            Assert.Contains(editor + " [resumed]", screen);
            Assert.Contains("editor_webview url=file://" + Path.Combine(app.DataFolder, "home", "Documents", "webcontent", "editor.html"), screen);

            Assert.Contains("GET_CONTENT", app.Send("filechooser"));
            Assert.Contains("{\"picked\":[\"" + picture + "\"]}", app.Send("pick " + picture));
            app.Send("filechooser");
            Assert.Contains("{\"picked\":null}", app.Send("cancel"));

            // After the recreate the screen shows an empty received list. The project request that
            // follows must still answer with Motor and its material M-200.
            Assert.Contains("received=[]", app.Send("recreate"));
            screen = app.Send("page {\"route\":\"ws/editor/project\"}");
            Assert.Contains("\"/project\",\"data\":{\"name\":\"Motor\"", screen);
            Assert.Contains("\"material\":\"M-200\"", screen);

            Assert.Contains("MainView [resumed]", app.Send("back"));
            // Checks that back removed the editor from the screen rather than just covering it.
            Assert.DoesNotContain(editor, app.Screen);
            Assert.Contains("\"/versions-status\"", app.Send("page {\"route\":\"ws/app/versions-status\",\"data\":{}}"));

            // The wizard is opened with different data, M-100 and cable_marking, and the start
            // route must echo exactly these values back.
            Assert.Contains(wizard + " [resumed]", app.Send("page {\"route\":\"ws/wizard/open\",\"data\":{\"material\":\"M-100\",\"applicationType\":\"cable_marking\"}}"));
            Assert.Contains("wizard_webview url=file://" + Path.Combine(app.DataFolder, "home", "Documents", "webcontent", "wizard.html"), app.Screen);
            Assert.Contains("\"/wizard-start\",\"data\":{\"material\":\"M-100\",\"applicationType\":\"cable_marking\"", app.Send("page {\"route\":\"ws/wizard/start\"}"));
        }
    }
}
