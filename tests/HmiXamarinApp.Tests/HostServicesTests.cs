/*
 * Starts the app in this process once and shares it with every test class in the RunningApp
 * collection, then drives its services and screen from the tests. RunningApp launches the host
 * with a fresh data folder, a LanroTor printer and two granted Bluetooth permissions, and waits
 * for the first screen. Calls into the app go through the main looper: Call runs on it and then
 * waits until it is idle, and Screen waits for idle before describing the screen. Each test
 * resolves a service from the container, calls it, then plays the user's part through Input and
 * reads the result from the described screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost.Radio;
using AndroidHost.Ui;
using Microsoft.AppCenter;
using MvvmCross;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Xamarin.Essentials;
using Xunit;

namespace HmiXamarinApp.Tests
{
    /// <summary>
    /// The app started in this process by the host, once for the test classes of its collection: the services
    /// Setup registers are resolved from the container and called as the app's code calls them.
    /// </summary>
    public sealed class RunningApp
    {
        /// <summary>
        /// A LanroTor printer in range.
        /// </summary>
        public const string Printer = "C0:FF:EE:00:02:03";

        /// <summary>
        /// The PLAY_STORE_VERSION_CODE value of 2 is set before Start and is the version that
        /// AppUpdateAndEventLogger expects to be offered.
        /// </summary>
        public RunningApp()
        {
            Environment.SetEnvironmentVariable("PLAY_STORE_VERSION_CODE", "2");
            DataFolder = AppRun.NewDataFolder();
            AndroidHost.Program.Start(new[] { "--data", DataFolder, "--lanrotor", Printer, "--grant", Android.Manifest.Permission.BluetoothScan, "--grant", Android.Manifest.Permission.BluetoothConnect });
            // Polls up to 200 times, 100 ms apart (about 20 seconds), for the first screen to show
            // that label name. It goes on without failing if the name never appears.
            for (var i = 0; i < 200 && !Screen().Contains("Polyester label white 25 mm"); i++)
            {
                Task.Delay(100).Wait();
            }
        }

        public string DataFolder { get; }

        public string Screen()
        {
            // Waiting for idle first lets work posted by an earlier Call or Input finish, so the
            // description shows its result.
            Looper.Main.WaitIdle();
            return Looper.Main.Invoke(() => AndroidHost.Ui.Screen.Describe());
        }

        public T Call<T>(Func<T> call)
        {
            // Waiting for idle after the call means dialogs or intents started by the call are on
            // screen before the test reads it.
            var result = Looper.Main.Invoke(call);
            Looper.Main.WaitIdle();
            return result;
        }

        public T Resolve<T>() where T : class => Call(() => Mvx.IoCProvider.Resolve<T>());
    }

    /// <summary>
    /// As an xUnit collection fixture, one RunningApp is built for all classes in this collection,
    /// and their tests do not run in parallel with each other.
    /// </summary>
    [CollectionDefinition(nameof(RunningApp))]
    public class RunningAppCollection : ICollectionFixture<RunningApp>
    {
    }

    [Collection(nameof(RunningApp))]
    public class HostServicesTests
    {
        private readonly RunningApp app;

        public HostServicesTests(RunningApp app)
        {
            this.app = app;
        }

        [Fact]
        public async Task BluetoothAndLocation_StateAndSettings()
        {
            var hmi = app.Resolve<IHMIApplication>();
            // This starts as null, so Assert.False at 836 passes only once the callback has
            // actually reported false.
            bool? reported = null;
            app.Call(() => hmi.BluetoothStatusChange = on => reported = on);

            Assert.True(await hmi.IsBluetoothEnabled());
            // Call needs a result, so the lambda returns 0. The same holds for the other calls
            // made for their effect.
            app.Call(() => { SimulatedRadio.SetEnabled(false); return 0; });
            Assert.False(reported);
            Assert.False(await hmi.IsBluetoothEnabled());
            app.Call(() => { SimulatedRadio.SetEnabled(true); return 0; });
            Assert.True(reported);

            Assert.True(app.Call(() => hmi.IsLocationServicesEnabled()));
            // Neither call turns anything on directly: each starts a settings activity, whose
            // action then shows on the screen.
            app.Call(() => { hmi.TurnOnBluetooth(); hmi.EnableLocationServices(); return 0; });
            var screen = app.Screen();
            Assert.Contains("android.settings.BLUETOOTH_SETTINGS", screen);
            Assert.Contains("android.settings.LOCATION_SOURCE_SETTINGS", screen);
        }

        [Fact]
        public void HomeAndReturn_SuspendAndResumeTheApp()
        {
            var application = app.Resolve<IApplication>();

            Input.Home();
            // Describing the screen waits for the main looper to be idle, so the move to the
            // background has been handled before the check.
            app.Screen();
            Assert.True(application.IsInBackground);
            Input.Return();
            Assert.Contains("MainView [resumed]", app.Screen());
            Assert.False(application.IsInBackground);
        }

        [Fact]
        public async Task Permission_DeniedTwice_LeadsToTheAppSettings_AllowedLater_IsGranted()
        {
            var permissions = app.Resolve<IPermissionsService>();

            // The task stays pending through the whole path of two denials, which ends at the
            // app's details settings, and it is awaited only after that.
            var first = app.Call(() => permissions.IsCameraAccessible());
            Assert.Contains("Permission dialog", app.Screen());
            Input.DenyPermissions();
            Assert.Contains("The app uses the camera", app.Screen());
            Input.Tap("information_dialog_accept_button");
            Assert.Contains("Permission dialog", app.Screen());
            Input.DenyPermissions();
            Assert.Contains("Codes and pictures cannot be taken", app.Screen());
            Input.Tap("information_dialog_accept_button");
            Assert.Contains("android.settings.APPLICATION_DETAILS_SETTINGS", app.Screen());
            Assert.False(await first);

            var second = app.Call(() => permissions.IsCameraAccessible());
            Input.AllowPermissions();
            app.Screen();
            Assert.True(await second);
        }

        [Fact]
        public void AlertsAndSnackbar_ShowAndAnswer()
        {
            var notificator = app.Resolve<INotificator>();
            string typed = null;

            app.Call(() => { notificator.ShowAlertWithTextField("Rename", "New name", "Cancel", "Save", "name", "Old", null, text => typed = text); return 0; });
            Assert.Contains("Rename", app.Screen());
            Input.Type("", "Shelf 4");
            Input.Tap("#1");
            // This lets the text callback run on the main thread before typed is checked.
            app.Screen();
            Assert.Equal("Shelf 4", typed);

            var snackBar = app.Resolve<ISnackBarService>();
            app.Call(() => { snackBar.Show("Project saved"); return 0; });
            Assert.Contains("Project saved", app.Screen());
        }

        [Fact]
        public async Task FilesMailPdfAndShare_GoToOtherApps()
        {
            var files = app.Resolve<IFileService>();
            Assert.StartsWith(app.DataFolder, files.MyDocumentsDirectory);
            Assert.Equal(Path.Combine(files.MyDocumentsDirectory, "POVX"), files.LogDirectory);
            var personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The mail sender is given only the file name, and this test expects it to find the
            // file in the personal folder.
            File.WriteAllText(Path.Combine(personal, "wishlist.csv"), "M-100");

            var mailer = app.Resolve<AbsEmailSender>();
            var pdf = app.Resolve<IPdfService>();
            var share = app.Resolve<IShareProjectsService>();
            app.Call(() => { mailer.SendByEmail("wishlist.csv", "Shelf"); return 0; });
            var mail = app.Screen();
            Assert.Contains("android.intent.action.SEND", mail);
            Assert.Contains("Marking App: export of the wishlist 'Shelf'", mail);
            // Another app gets the file through the app's file provider, never as a file: URI.
            Assert.Matches("content://valrenia.lannorel.hmixamarinapp.fileprovider/external_cache/wishlist[^/]*.csv", mail);
            // Answers the mail activity with no data, closing it before the next sender starts.
            Input.AnswerResult();
            var ioHelper = app.Resolve<IOHelper>();
            app.Call(() => { ioHelper.SendByEmail("wishlist.csv", "Shelf"); return 0; });
            Assert.Matches("content://valrenia.lannorel.hmixamarinapp.fileprovider/external_cache/wishlist[^/]*.csv", app.Screen());
            Input.AnswerResult();

            await app.Call(() => pdf.OpenPdfAsync(Path.Combine(personal, "manual.pdf")));
            Assert.Contains("application/pdf", app.Screen());

            await app.Call(() => share.ShareRequestAsync(new ShareMultipleFilesRequest
            {
                Title = "Projects",
                Files = new List<ShareFile> { new ShareFile(Path.Combine(personal, "wishlist.csv")) }
            }));
            Assert.Contains("wishlist.csv", app.Screen());
        }

        [Fact]
        public void ImagePicker_HandsOnThePickedImage_OrCancels()
        {
            var loader = app.Resolve<IImagesLoader>();
            var image = Path.Combine(app.DataFolder, "label.png");
            File.WriteAllBytes(image, new byte[] { 1 });
            List<Uri> picked = null;
            var cancelled = 0;

            var pick = app.Call(() => loader.OnLoadImages(1024, 90, list => picked = list, () => cancelled++));
            Input.AnswerResult(image);
            app.Screen();
            Assert.Equal(image, picked.Single().LocalPath);
            // Passes only if the task has already completed and its result is the very list handed
            // to the callback.
            Assert.Same(picked, pick.IsCompleted ? pick.Result : null);
            Assert.Equal(0, cancelled);

            // With no image in the answer, only the cancel callback runs: cancelled goes from 0 to
            // 1 and the task ends canceled.
            pick = app.Call(() => loader.OnLoadImages(1024, 90, list => picked = null, () => cancelled++));
            Input.AnswerResult();
            app.Screen();
            Assert.Equal(1, cancelled);
            Assert.True(pick.IsCanceled);
        }

        [Fact]
        public void AppUpdateAndEventLogger()
        {
            var update = (AppUpdateServiceAbstract)app.Resolve<IAppUpdateService>();
            Assert.True(update.AvailableNewAppVersion);
            Assert.Equal("2", update.GetAvailableVersion());

            var logger = app.Resolve<IFirebaseLogger>();
            // The installation id must be the same on repeated calls.
            Assert.Equal(logger.ApplicationInstalationId(), logger.ApplicationInstalationId());
            app.Call(() => { logger.TrackEvent("label printed"); return 0; });
            Assert.Contains(AppCenter.Records, r => r.Contains("label printed"));
        }
    }
}
