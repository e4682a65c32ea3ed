/*
 * Drives the settings of a simulated LanroTor printer through the app on phone and tablet layouts.
 * A helper opens the settings items, and the tests then check three things: the values read from
 * the printer, which writes are kept or refused, and how the feed length field filters typed text.
 */
using Xunit;

namespace HmiXamarinApp.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The Bluetooth address given to --lanrotor is also put into the settings route, so the
        /// page and the simulated printer name the same device.
        /// </summary>
        private const string Printer = "C0:FF:EE:00:00:01";

        /// <summary>
        /// The app with a LanroTor printer in range, on the settings items of that printer.
        /// </summary>
        private static AppRun OnSettingsItems(string idiom)
        {
            var app = AppRun.Start(idiom, "--grant", "all", "--lanrotor", Printer);
            app.WaitFor("Polyester label white 25 mm");
            // The settings screen is opened by a page message on the ws/settings/open route rather
            // than a tap. The app is returned undisposed, so each caller owns it through using.
            app.Send("page {\"route\":\"ws/settings/open\",\"data\":{\"printer\":\"" + Printer + "\"}}");
            app.WaitFor("settings_printer_name \"TMGO 3000\"", 40);
            app.Send("tap settings_printer_button");
            app.WaitFor("autooff_value_edittext", 40);
            return app;
        }

        [Fact]
        public void SettingsItems_ReadFromAndWrittenToThePrinter_BackClosesThem()
        {
            using var app = OnSettingsItems("--phone");
            Assert.Contains("SettingsActionView [resumed]", app.Screen);
            Assert.Contains("autooff_value_edittext \"300\"", app.Screen);
            Assert.Contains("modify_value_edittext \"100\"", app.Screen);
            Assert.Contains("offset_value_edittext \"42\"", app.Screen);
            Assert.Contains("rename_value_edittext \"TMGO 3000\"", app.Screen);

            // The autooff value 600 is kept in the field, while 120 for the offset is refused and
            // the field falls back to the 42 read from the printer.
            app.Send("type autooff_value_edittext 600");
            var screen = app.Send("tap autooff_apply_button");
            Assert.Contains("settings_message \"Saved.\"", screen);
            Assert.Contains("autooff_value_edittext \"600\"", screen);
            app.Send("type offset_value_edittext 120");
            screen = app.Send("tap offset_apply_button");
            Assert.Contains("settings_message \"The value was not saved.\"", screen);
            Assert.Contains("offset_value_edittext \"42\"", screen);

            screen = app.Send("back");
            Assert.Contains("SettingsView [resumed]", screen);
            Assert.DoesNotContain("SettingsActionView", screen);
        }

        [Theory]
        [InlineData("--phone")]
        [InlineData("--tablet")]
        public void FeedLengthField_TakesEmptyOrANumber_RevertsAnythingElse(string idiom)
        {
            using var app = OnSettingsItems(idiom);

            // Invalid text puts back the last accepted value: 12a restores 100, an empty field is
            // kept, 12.5 is kept, and 1-2 restores 12.5.
            Assert.Contains("modify_value_edittext \"100\"", app.Send("type modify_value_edittext 12a"));
            Assert.Contains("modify_value_edittext \"\"", app.Send("type modify_value_edittext "));
            Assert.Contains("modify_value_edittext \"12.5\"", app.Send("type modify_value_edittext 12.5"));
            Assert.Contains("modify_value_edittext \"12.5\"", app.Send("type modify_value_edittext 1-2"));
            app.Send("type modify_value_edittext 250");
            var screen = app.Send("tap feedlength_apply_button");
            Assert.Contains("settings_message \"Saved.\"", screen);
            Assert.Contains("modify_value_edittext \"250\"", screen);
        }
    }
}
