/*
 * Tests project management on a data folder prepared by DataWithProjects, which EditorTests also
 * uses. On the phone it covers folders, tabs and dialogs; on the tablet it covers saving an edited
 * project into a chosen folder and how tabs follow the listed pages. The end-to-end tests drive a
 * host through AppRun and check both its screens and the files under the projects folder. The
 * selector tests call the adapters directly and compare their answers with Resource.Layout ids.
 */
using System;
using System.IO;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.Projects;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.ProjectInfo;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.Settings;
using Valrenia.LannoRel.HmiXamarinApp.Droid;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Adapters.TemplateSelectors;
using Valrenia.LannoRel.HmiXamarinApp.Droid.TemplateSelectors;
using Xunit;

namespace HmiXamarinApp.Tests
{
    public class ProjectsTests
    {
        /// <summary>
        /// A data folder whose projects folder holds Motor (M-200) and, in Cables, the wizard project Wires (M-200).
        /// </summary>
        internal static string DataWithProjects(out string projects)
        {
            // The folder is built under home/Documents/MarkingProjects inside a fresh data folder.
            // The out parameter gives tests that path so they can check files on disk.
            var data = AppRun.NewDataFolder();
            projects = Path.Combine(data, "home", "Documents", "MarkingProjects");
            Directory.CreateDirectory(Path.Combine(projects, "Cables"));
            File.WriteAllText(Path.Combine(projects, "Motor.mproj"), "{\"material\":\"M-200\",\"content\":{\"text\":\"A1\"}}");
            // Both projects use M-200, so both qualify for the material tabs. Only Wires carries
            // an applicationType.
            File.WriteAllText(Path.Combine(projects, "Cables", "Wires.mproj"), "{\"material\":\"M-200\",\"applicationType\":\"cable_marking\"}");
            return data;
        }

        [Fact]
        public void ProjectManagement_FoldersProjectsDialogsAndMatchingTabs_OnThePhone()
        {
            using var app = AppRun.StartOn(DataWithProjects(out var projects));
            app.WaitFor("Polyester label white 25 mm");

            // Requesting management for M-200 gives three tabs with the first one selected, and
            // Cables appears as the third folder entry.
            var screen = app.Send("page {\"route\":\"ws/project/management\",\"data\":{\"material\":\"M-200\"}}");
            Assert.Contains("ProjectManagementView [resumed]", screen);
            Assert.Contains("[#0 \"All projects\" selected] [#1 \"Projects for the inserted material\"] [#2 \"Wizard projects for the inserted material\"]", screen);
            Assert.Contains("#2 TextView \"Cables\"", screen);
            Assert.Contains("image=drawable/ic_menu_close", app.Send("tap projects_menu_button"));

            // The fourth folder entry opens a name dialog. The new folder Labels then takes that
            // position and exists on disk.
            Assert.Contains("InputTextDialogView [resumed]", app.Send("tap lstFolders#3"));
            app.Send("type input_text_edittext Labels");
            Assert.Contains("#3 TextView \"Labels\"", app.Send("tap input_text_ok_button"));
            Assert.True(Directory.Exists(Path.Combine(projects, "Labels")));

            app.Send("tap projects_edit_button");
            app.Send("tap lstFolders#0");
            // In edit mode, the first project opens a list dialog. Its second item asks for a
            // name, and Pump.mproj then exists in the projects root.
            Assert.Contains("Dialog of ListDialogView", app.Send("tap lstProjects#0"));
            app.Send("tap list_dialog_items#1");
            app.Send("type input_text_edittext Pump");
            Assert.Contains("TextView \"Pump\"", app.Send("tap input_text_ok_button"));
            Assert.True(File.Exists(Path.Combine(projects, "Pump.mproj")));

            // The material tab gathers M-200 projects from all folders, so Wires from Cables shows
            // here. Motor no longer shows, while Pump does. This tab hides the menu button but
            // keeps Edit.
            screen = app.Send("tap tabLayout#1");
            Assert.Contains("TextView \"Wires\"", screen);
            Assert.Contains("TextView \"Pump\"", screen);
            Assert.DoesNotContain("TextView \"Motor\"", screen);
            Assert.DoesNotContain("projects_menu_button", screen);
            Assert.Contains("projects_edit_button \"Edit\"", screen);

            app.Send("tap tabLayout#2");
            // A new wizard project offers two standards. Choosing the second opens WizardView,
            // whose start route reports terminal_marking.
            screen = app.Send("tap new_wizard_project_button");
            Assert.Contains("#0 TextView \"Cable marking\"", screen);
            Assert.Contains("#1 TextView \"Terminal marking\"", screen);
            Assert.Contains("WizardView [resumed]", app.Send("tap wizard_standards#1"));
            Assert.Contains("\"applicationType\":\"terminal_marking\"", app.Send("page {\"route\":\"ws/wizard/start\"}"));
        }

        [Fact]
        public void EditedProject_IsSavedInTheChosenFolder()
        {
            using var app = AppRun.StartOn(DataWithProjects(out var projects), "--tablet");
            app.WaitFor("Polyester label white 25 mm");
            // The editor is opened with M-100 and no project path, and the save request carries
            // the content B7.
            app.Send("page {\"route\":\"ws/editor/open\",\"data\":{\"material\":\"M-100\"}}");

            var screen = app.Send("page {\"route\":\"ws/project/save\",\"data\":{\"content\":{\"text\":\"B7\"}}}");
            Assert.Contains("Dialog of SaveProjectTabletView", screen);
            Assert.Contains("save_project_folder \"Projects\"", screen);
            Assert.Contains("TextView \"Motor\"", screen);
            // The third entry of the save dialog opens Cables, shown by Wires, and the save goes
            // into that folder.
            Assert.Contains("TextView \"Wires\"", app.Send("tap file_recyclerView#2"));
            app.Send("type save_project_name Terminals");

            screen = app.Send("tap save_project_save_button");
            var saved = Path.Combine(projects, "Cables", "Terminals.mproj");
            Assert.Contains("\"/project-saved\",\"data\":{\"name\":\"Terminals\"", screen);
            Assert.DoesNotContain("SaveProjectTabletView", screen);
            var project = ProjectFileInfo.Read(saved);
            // The saved file holds the editor's material and the content that was sent, not the
            // material of the other projects in the folder.
            Assert.Equal(("M-100", "B7"), (project.Material, (string)project.Content["text"]));
        }

        [Fact]
        public void TabsFollowThePages_WhenAListHasNoPage()
        {
            using var app = AppRun.Start("--tablet");
            app.WaitFor("Polyester label white 25 mm");
            // A comma-separated string in types, instead of an array, is answered with
            // /bad-request.
            Assert.Contains("/bad-request", app.Send("page {\"route\":\"ws/project/management\",\"data\":{\"types\":\"PROJECTS,DRAFTS\"}}"));

            // WIZARD is requested but gets no tab, and the tab titled "All projects" is the
            // selected one.
            var screen = app.Send("page {\"route\":\"ws/project/management\",\"data\":{\"material\":\"M-200\",\"types\":[\"WIZARD\",\"PROJECTS\",\"INSERTED_MATERIALS\"],\"selected\":\"PROJECTS\"}}");
            Assert.Contains("[#0 \"All projects\" selected] [#1 \"Projects for the inserted material\"]", screen);
            Assert.Contains("projects_menu_button", screen);

            // The menu button follows the current tab: it is hidden on #1 and back on #0.
            Assert.DoesNotContain("projects_menu_button", app.Send("tap tabLayout#1"));
            Assert.Contains("projects_menu_button", app.Send("tap tabLayout#0"));
        }

        [Theory]
        [InlineData(typeof(RootFolderCell), "item_root_folder", "item_root_folder")]
        [InlineData(typeof(FavouriteFolderCell), "item_favorites_folder", "item_favorites_folder")]
        [InlineData(typeof(CreateNewFolderCell), "item_create_new", "item_create_new")]
        [InlineData(typeof(FolderCell), "item_folder", "item_folder")]
        [InlineData(typeof(ProjectCell), "item_project", "item_project_to_save")]
        [InlineData(typeof(string), null, null)]
        public void FolderAndSaveTemplateSelectors_PickTheItemLayout(Type item, string folderLayout, string saveLayout)
        {
            // Every cell type other than ProjectCell is built by reflection from a name and a
            // path. A plain string stands for an item that neither selector knows.
            object cell = item == typeof(ProjectCell) ? new ProjectCell(new ProjectFileInfo("p.mproj"))
                : item == typeof(string) ? "other"
                : Activator.CreateInstance(item, "name", "path");

            // Both selectors give -1 for the string. The only difference between them is that
            // ProjectCell maps to item_project for folders but item_project_to_save for saving.
            Assert.Equal(LayoutId(folderLayout), new FolderTemplateSelector().GetItemViewType(cell));
            Assert.Equal(LayoutId(saveLayout), new SaveProjectTemplateSelector().GetItemViewType(cell));
        }

        [Fact]
        public void SettingsTemplateSelector_PicksTheItemLayoutOfEachSetting()
        {
            var selector = new SettingsTemplateSelector();

            Assert.Equal(Resource.Layout.item_settings_autooff, selector.GetItemViewType(new AutoOffSettingsModel("1", null)));
            Assert.Equal(Resource.Layout.item_settings_feedlength, selector.GetItemViewType(new FeedLengthSettingsModel("1", null)));
            Assert.Equal(Resource.Layout.item_settings_offset, selector.GetItemViewType(new OffsetSettingsModel("1", null)));
            Assert.Equal(Resource.Layout.item_settings_rename, selector.GetItemViewType(new RenameSettingsModel("n", null)));
            Assert.Equal(Resource.Layout.item_settings_language, selector.GetItemViewType(new LanguageSettingsModel(new[] { "English" }, "English", null)));
            // Unlike the folder selectors, which return -1, the settings selector throws
            // KeyNotFoundException for an unknown item.
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => selector.GetItemViewType("other"));
        }

        private static int LayoutId(string name)
        {
            // A null name maps to -1, the folder selectors' answer for an unknown item. Any other
            // name is looked up as a static field of Resource.Layout by reflection.
            return name == null ? -1 : (int)typeof(Resource.Layout).GetField(name).GetValue(null);
        }
    }
}
