/*
 * Exercises printing to a simulated LanroTor printer, along with the mappings behind the print
 * dialogs. WithPrinter starts a host with all permissions and a printer at the given address, then
 * polls the log until that printer is discovered. PrintRequest builds the page's ws/print/labels
 * message with PNG labels. The end-to-end tests tap through the print options and the progress
 * dialog, then read dividers and job removals from the log. Each of these tests uses its own
 * address. The theories check, without a host, how queue error ids, error images, button counts
 * and divider layouts are derived.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Graphics;
using Newtonsoft.Json.Linq;
using Valrenia.LannoRel.HmiXamarinApp.Core.Enums;
using Valrenia.LannoRel.HmiXamarinApp.Core.Extension.Enums;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services.Printing;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels.Dialogs.PrintingProcess;
using Valrenia.LannoRel.HmiXamarinApp.Droid;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Extensions.Enums;
using Valrenia.POVX.Printers.Print;
using Xunit;

namespace HmiXamarinApp.Tests
{
    public class PrintingTests
    {
        /// <summary>
        /// The app with a LanroTor printer in range, once it has found it.
        /// </summary>
        internal static AppRun WithPrinter(string address, params string[] options)
        {
            // The caller's options are appended after the fixed ones.
            var app = AppRun.Start(new[] { "--grant", "all", "--lanrotor", address }.Concat(options).ToArray());
            app.WaitFor("Polyester label white 25 mm");
            // Polls up to 100 times at 100 ms, about ten seconds. It returns even if the printer
            // was never logged, leaving later waits to fail.
            for (var i = 0; i < 100 && !app.Logcat.Contains("Discovered new printer: " + address); i++)
            {
                Thread.Sleep(100);
            }
            return app;
        }

        /// <summary>
        /// The page's print request: labels 192 dots across, black bars on white, as PNG data URLs.
        /// </summary>
        private static string PrintRequest(string printer, int labels, int length, int copies = 1)
        {
            var images = Enumerable.Range(0, labels).Select(label =>
            {
                var pixels = new int[192 * length];
                for (var i = 0; i < pixels.Length; i++)
                {
                    // Each row of 192 pixels is split into 12 columns of 16, and a pixel is black
                    // when its column i % 192 / 16 equals label % 12. For example, label 0
                    // blackens pixels 0-15 of each row, label 1 pixels 16-31, and label 13 repeats
                    // label 1. The value -1 is opaque white.
                    pixels[i] = i % 192 / 16 == label % 12 ? unchecked((int)0xFF000000) : -1;
                }
                using var png = new MemoryStream();
                Bitmap.CreateBitmap(pixels, 192, length, Bitmap.Config.Argb8888).Compress(Bitmap.CompressFormat.Png, 100, png);
                return "data:image/png;base64," + Convert.ToBase64String(png.ToArray());
            });
            var data = new JObject { ["images"] = new JArray(images), ["copies"] = copies, ["material"] = "Polyester label white 25 mm", ["printer"] = printer };
            // Formatting.None keeps the JSON on one line, since each command must be a single
            // input line.
            return "page " + new JObject { ["route"] = "ws/print/labels", ["data"] = data }.ToString(Newtonsoft.Json.Formatting.None);
        }

        [Fact]
        public void TwoPagePrint_WithLongCropMarks_CompletesAndIsRepeated()
        {
            using var app = WithPrinter("C0:FF:EE:00:01:01");

            var options = app.Send(PrintRequest("C0:FF:EE:00:01:01", 2, 64));
            Assert.Contains("print_povx_summary_text_view \"2 labels, 1 copies\"", options);
            Assert.Contains("zxp_print_mode [x]", options);
            // Chooses the second crop mark option while ZxP stays selected. For two labels and one
            // copy, the log must then show three dividers: Cut, Solid, Cut.
            app.Send("tap grp_cropmark#1");
            app.Send("tap print_povx_print_button");

            app.WaitFor("Printing completed");
            Assert.Contains("Dividers:[Cut,Solid,Cut]", app.Logcat);
            Assert.Contains("dssbPrinting_process_secondary_repeat_button \"Repeat\"", app.Screen);
            app.Send("tap dssbPrinting_process_secondary_repeat_button");
            // Repeat prints the job a second time, so the test waits up to about ten seconds for a
            // second RemoveCompletedJob entry.
            for (var i = 0; i < 100 && Regex.Matches(app.Logcat, "RemoveCompletedJob").Count < 2; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(2, Regex.Matches(app.Logcat, "RemoveCompletedJob").Count);
            Assert.Contains("Printing completed", app.WaitFor("Printing completed"));
            // Once printing is complete, the primary button closes the progress dialog.
            Assert.DoesNotContain("Dialog of", app.Send("tap dssbPrinting_process_primary_cancel_button"));
        }

        [Fact]
        public void PrintModeTapped_IsTheOnePrinted()
        {
            using var app = WithPrinter("C0:FF:EE:00:01:03");
            app.Send(PrintRequest("C0:FF:EE:00:01:03", 2, 64, 2));
            // With 2 labels and 2 copies in repeat mode, the four printed labels get five
            // dividers, with Dashed between all of them.
            Assert.Contains("repeat_print_mode [x]", app.Send("tap repeat_print_mode"));
            app.Send("tap print_povx_print_button");

            app.WaitFor("Printing completed");
            Assert.Contains("Dividers:[Cut,Dashed,Dashed,Dashed,Cut]", app.Logcat);
        }

        [Fact]
        public void NoCopies_ShowsTheOneCopyPrinted()
        {
            using var app = WithPrinter("C0:FF:EE:00:01:04");

            // A request with 0 copies is shown as 1 copy.
            Assert.Contains("print_povx_summary_text_view \"2 labels, 1 copies\"", app.Send(PrintRequest("C0:FF:EE:00:01:04", 2, 64, 0)));
        }

        [Fact]
        public void PrintInterrupted_ByThePrinterOutOfRange_IsTriedAgain_AndCompletes()
        {
            using var app = WithPrinter("C0:FF:EE:00:01:02");
            app.Send(PrintRequest("C0:FF:EE:00:01:02", 2, 64));
            // Taking the simulated printer out of range before printing makes the job fail with
            // "not found". The printer is brought back before Try again is tapped.
            app.Send("printer off C0:FF:EE:00:01:02");
            app.Send("tap print_povx_print_button");

            app.WaitFor("The printer was not found.");
            Assert.Contains("ivPrinting_process_progress_center_image_view image=drawable/ic_printing_error", app.Screen);
            Assert.Contains("dssbPrinting_process_primary_cancel_button \"Try again\"", app.Screen);
            Assert.Contains("dssbPrinting_process_secondary_repeat_button \"Cancel\"", app.Screen);
            app.Send("printer on C0:FF:EE:00:01:02");
            app.Send("tap dssbPrinting_process_primary_cancel_button");

            // The longer wait leaves room for the retry to find the printer again and print.
            Assert.Contains("image=drawable/ic_done", app.WaitFor("Printing completed", 40));
        }

        [Theory]
        [InlineData(PrintingErrorMessages.BadConnection, EPrintingError.NoValidConnectionFound)]
        [InlineData(PrintingErrorMessages.PrintCanceled, EPrintingError.PrintingInterrupted)]
        [InlineData(PrintingErrorMessages.NoMaterial, EPrintingError.PrintingInterrupted)]
        [InlineData(PrintingErrorMessages.IncompatibleMaterial, EPrintingError.InvalidMatfile)]
        [InlineData(PrintingErrorMessages.Unknown, EPrintingError.SystemError)]
        public void QueueErrors_BecomeTheDialogsErrors(string errorId, EPrintingError error)
        {
            // Several queue error ids fold into one dialog error; for example, a canceled print
            // and missing material both become PrintingInterrupted.
            Assert.Equal(error, PrintRun.ErrorFor(errorId));
        }

        /// <summary>
        /// What can be tried again gets Try again and Cancel, the rest one button.
        /// </summary>
        [Theory]
        [InlineData(EPrintingError.PrinterNotFound, Resource.Drawable.ic_printing_error, 2)]
        [InlineData(EPrintingError.PrintingInterrupted, Resource.Drawable.ic_printing_warning, 2)]
        [InlineData(EPrintingError.InvalidMatfile, Resource.Drawable.ic_printing_error, 1)]
        [InlineData(EPrintingError.SystemError, Resource.Drawable.ic_printing_error, 1)]
        public void Errors_GiveImageAndButtons(EPrintingError error, int image, int buttons)
        {
            // Among these cases, PrintingInterrupted alone gets the warning image.
            Assert.Equal(image, error.ToImageId());
            Assert.Equal(buttons, error.ToDialogButtonsCount());
        }

        [Theory]
        [InlineData(CorpmarkEnum.Short, PrintModeEnum.ZxP, "Cut,Dashed,Cut,Dashed,Cut")]
        [InlineData(CorpmarkEnum.Long, PrintModeEnum.AddedRepeat, "Cut,Solid,Solid,Solid,Cut")]
        [InlineData(CorpmarkEnum.Long, PrintModeEnum.SpreadRepeat, "Cut,Solid,Cut,Solid,Cut")]
        public void CropMarksAndPrintMode_LayOutTheJob(CorpmarkEnum cropmark, PrintModeEnum mode, string dividers)
        {
            // Every expected list has five dividers with Cut at both ends; only the inner three
            // change with crop mark and mode.
            var config = PrintPovxViewModel.BuildConfig(2, 2, false, cropmark, mode);

            // The expected names are parsed into SplitLineEnum values and compared in order with
            // the config's dividers.
            Assert.Equal(dividers.Split(',').Select(Enum.Parse<SplitLineEnum>), config.Dividers);
        }
    }
}
