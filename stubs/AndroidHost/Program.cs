// Stands in for the phone that runs the app: it starts the app's process and launcher activity, shows the screen and passes on the user's input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Android.Content;
using AndroidHost.Radio;
using AndroidHost.Ui;
using ThermomarkDevice;

namespace AndroidHost
{
    /// <summary>
    /// Options: --tablet / --phone, --lanrotor ADDRESS[=NAME] and --thermomark ADDRESS[=NAME] (simulated
    /// printers in range), --grant PERMISSION|all (granted before the start), --sdk LEVEL, --data FOLDER (the
    /// app's data; kept between runs), --view FILE (started by opening a .mproj file), --data-server FOLDER
    /// (a data-update server serving that folder; its address goes to the app's setting DATA_SERVER_URL).
    /// Commands, one a line: tap ID[#N], type ID TEXT, back, home, return, page JSON (a message the page sends
    /// through the JS bridge), link URL (a link tapped in the page), filechooser, pick FILE..., cancel, allow,
    /// deny, bluetooth on|off, printer on|off ADDRESS (a printer switched on, or off / out of range), open FILE,
    /// recreate (a configuration change recreates the top activity), screen, quit.
    /// </summary>
    public static class Program
    {
        private static global::DataServer.DataServer dataServer;

        public static int Main(string[] args)
        {
            Start(args);
            Print();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit")
                {
                    break;
                }
                if (line.Length > 0)
                {
                    try
                    {
                        Run(line);
                    }
                    catch (Exception e) when (e is InvalidOperationException || e is ArgumentException || e is IOException)
                    {
                        Console.WriteLine("! " + e.Message);
                    }
                }
                Print();
            }
            return 0;
        }

        /// <summary>
        /// Sets the phone up as the options say, starts the main thread and launches the app.
        /// </summary>
        public static void Start(string[] args)
        {
            var options = new Queue<string>(args);
            string view = null;
            var data = Environment.GetEnvironmentVariable("ANDROID_HOST_DATA") is { Length: > 0 } set
                ? set
                : Path.Combine(Path.GetTempPath(), "android-host-data");
            var grants = new List<string>();
            while (options.Count > 0)
            {
                var option = options.Dequeue();
                switch (option)
                {
                    case "--tablet":
                    case "--phone":
                        Environment.SetEnvironmentVariable("DEVICE_IDIOM", option.Substring(2));
                        break;
                    case "--lanrotor":
                        var (address, name) = Device(options.Dequeue());
                        SimulatedRadio.Register(name == null ? new global::LanroTorPrinterDevice.LanroTorPrinterDevice(address) : new global::LanroTorPrinterDevice.LanroTorPrinterDevice(address, name));
                        break;
                    case "--thermomark":
                        var (classicAddress, classicName) = Device(options.Dequeue());
                        SimulatedRadio.Register(new ThermomarkPrinterDevice(classicAddress, classicName ?? "THERMOMARK ROLL " + classicAddress.Replace(":", string.Empty)));
                        break;
                    case "--grant":
                        grants.Add(options.Dequeue());
                        break;
                    case "--sdk":
                        Android.OS.Build.VERSION.SdkInt = (Android.OS.BuildVersionCodes)int.Parse(options.Dequeue());
                        break;
                    case "--data":
                        data = Path.GetFullPath(options.Dequeue());
                        break;
                    case "--view":
                        view = Path.GetFullPath(options.Dequeue());
                        break;
                    case "--data-server":
                        dataServer = global::DataServer.DataServer.Start(options.Dequeue());
                        Environment.SetEnvironmentVariable("DATA_SERVER_URL", dataServer.Url.ToString());
                        break;
                    default:
                        throw new ArgumentException("Unknown option " + option);
                }
            }

            // The app's own folders (Context folders and the user's Personal folder) lie in the data folder.
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("ANDROID_HOST_DATA", data);
            Environment.SetEnvironmentVariable("HOME", Path.Combine(data, "home"));
            Trace.Listeners.Add(new TextWriterTraceListener(Path.Combine(data, "logcat.txt")) { TraceOutputOptions = TraceOptions.None });
            Trace.AutoFlush = true;

            var app = typeof(Valrenia.LannoRel.HmiXamarinApp.Droid.Resource).Assembly;
            Looper.Start();
            AppPackage.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
            ResourceTable.Load(typeof(Valrenia.LannoRel.HmiXamarinApp.Droid.Resource), Path.Combine(AppContext.BaseDirectory, "Resources"));
            foreach (var grant in grants)
            {
                foreach (var permission in grant == "all" ? AllPermissions : new[] { grant })
                {
                    ActivityManager.GrantPermission(permission);
                }
            }
            Looper.Main.Invoke(() =>
            {
                ActivityManager.CreateApplication();
                ActivityManager.LaunchMain(app, view == null ? null : ViewIntent(app, view));
            });

            // The launcher's start ends when another activity covers it or the app closes.
            var launcher = ActivityManager.FindMainLauncher(app);
            var started = Stopwatch.StartNew();
            while (launcher.IsInstanceOfType(ActivityManager.TopActivity) && started.Elapsed < TimeSpan.FromMinutes(1))
            {
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>
        /// One command of the user's or the page's; the screen is printed after it.
        /// </summary>
        public static void Run(string line)
        {
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var argument = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "tap":
                    Input.Tap(argument);
                    break;
                case "type":
                    var split = argument.IndexOf(' ');
                    Input.Type(split < 0 ? argument : argument.Substring(0, split), split < 0 ? string.Empty : argument.Substring(split + 1));
                    break;
                case "back":
                    Input.Back();
                    break;
                case "home":
                    Input.Home();
                    break;
                case "return":
                    Input.Return();
                    break;
                case "page":
                    Input.RunPageScript("window.pushToNative(" + argument + ");");
                    break;
                case "link":
                    Input.RunPageScript("window.location.href = " + System.Text.Json.JsonSerializer.Serialize(argument) + ";");
                    break;
                case "filechooser":
                    Input.OpenPageFileChooser();
                    break;
                case "pick":
                    Input.AnswerResult(argument.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                    break;
                case "cancel":
                    Input.AnswerResult();
                    break;
                case "allow":
                    Input.AllowPermissions();
                    break;
                case "deny":
                    Input.DenyPermissions();
                    break;
                case "bluetooth":
                    SimulatedRadio.SetEnabled(argument == "on");
                    break;
                case "printer":
                    SwitchPrinter(argument);
                    break;
                case "open":
                    var app = typeof(Valrenia.LannoRel.HmiXamarinApp.Droid.Resource).Assembly;
                    var intent = ViewIntent(app, Path.GetFullPath(argument));
                    Looper.Main.Invoke(() => ActivityManager.Launch(intent));
                    break;
                case "recreate":
                    ActivityManager.Recreate();
                    break;
                case "screen":
                    break;
                default:
                    throw new ArgumentException("Unknown command " + command);
            }
        }

        /// <summary>
        /// The screen once the app has settled, then the prompt.
        /// </summary>
        public static void Print()
        {
            Looper.Main.WaitIdle();
            Console.WriteLine(Screen.Describe());
            Console.WriteLine("> ");
            Console.Out.Flush();
        }

        private static readonly string[] AllPermissions =
        {
            Android.Manifest.Permission.AccessCoarseLocation,
            Android.Manifest.Permission.AccessFineLocation,
            Android.Manifest.Permission.BluetoothConnect,
            Android.Manifest.Permission.BluetoothScan,
            Android.Manifest.Permission.Camera,
            Android.Manifest.Permission.ReadExternalStorage,
            Android.Manifest.Permission.WriteExternalStorage,
            Android.Manifest.Permission.ReadMediaImages
        };

        /// <summary>
        /// Opening a file in another app: the launcher resolves the VIEW intent to the app's activity whose
        /// intent filter takes it, the one marked MainLauncher.
        /// </summary>
        private static Intent ViewIntent(System.Reflection.Assembly app, string path)
        {
            var intent = new Intent(Android.App.Application.Context, ActivityManager.FindMainLauncher(app));
            intent.SetAction(Intent.ActionView);
            intent.SetData(ContentFiles.Publish(path));
            return intent;
        }

        private static readonly Dictionary<string, SimulatedDevice> switchedOff = new Dictionary<string, SimulatedDevice>();

        /// <summary>
        /// "off ADDRESS": the printer is switched off or carried out of range, its links drop; "on ADDRESS": it
        /// is back.
        /// </summary>
        private static void SwitchPrinter(string argument)
        {
            var parts = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var address = parts.Length == 2 ? parts[1] : throw new ArgumentException("printer on|off ADDRESS");
            if (parts[0] == "off" && SimulatedRadio.Find(address) is { } device)
            {
                switchedOff[address] = device;
                SimulatedRadio.Unregister(device);
            }
            else if (parts[0] == "on" && switchedOff.Remove(address, out var back))
            {
                SimulatedRadio.Register(back);
            }
        }

        private static (string address, string name) Device(string option)
        {
            var equals = option.IndexOf('=');
            return equals < 0 ? (option, null) : (option.Substring(0, equals), option.Substring(equals + 1));
        }
    }
}
