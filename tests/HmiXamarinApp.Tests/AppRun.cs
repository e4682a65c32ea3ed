/*
 * Runs the app's host program as a child process and drives it through its standard streams. Each
 * command is written as one input line, and the output lines up to the next "> " prompt are
 * collected as the screen that command produced. The constructor reads the first screen before it
 * returns, so every later Send or WaitFor starts in step with the prompt. Screen keeps the last
 * screen read, DataFolder is the folder passed to the host, and Logcat reads the log file the host
 * writes there. Dispose asks the host to quit and kills its process tree if it lingers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace HmiXamarinApp.Tests
{
    /// <summary>
    /// The app started with the README's start command (the host program) in its own process, on a data
    /// folder of its own; commands go in as the user types them, the printed screens come back.
    /// </summary>
    public sealed class AppRun : IDisposable
    {
        private readonly Process process;

        public string DataFolder { get; }

        public string Screen { get; private set; }

        private AppRun(string dataFolder, string[] options)
        {
            DataFolder = dataFolder;
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory
            };
            // The host DLL is taken from the test's own output folder and run through dotnet. The
            // data folder and options go in as separate ArgumentList entries, so paths with spaces
            // need no quoting.
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"));
            start.ArgumentList.Add("--data");
            start.ArgumentList.Add(dataFolder);
            foreach (var option in options)
            {
                start.ArgumentList.Add(option);
            }
            process = Process.Start(start);
            // A redirected error stream that nobody reads can fill its pipe and stall the host, so
            // it is drained here and its lines are dropped.
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            // Consumes the output printed at start-up up to the first prompt, so the first Send
            // reads only its own answer.
            Screen = ReadScreen();
        }

        public static AppRun Start(params string[] options)
        {
            return StartOn(NewDataFolder(), options);
        }

        public static AppRun StartOn(string dataFolder, params string[] options)
        {
            return new AppRun(dataFolder, options);
        }

        public static string NewDataFolder()
        {
            // Only builds a fresh GUID-based path and creates nothing, so callers can fill the
            // folder before starting a host on it.
            return Path.Combine(Path.GetTempPath(), "hmi-app-test-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// One command; returns the screen printed after it.
        /// </summary>
        public string Send(string command)
        {
            process.StandardInput.WriteLine(command);
            // Flushes so the host receives the command now and does not wait for a buffer to fill.
            process.StandardInput.Flush();
            return Screen = ReadScreen();
        }

        /// <summary>
        /// Sends "screen" until the screen holds the text, for what the app does in the background.
        /// </summary>
        public string WaitFor(string text, int seconds = 20)
        {
            // Nothing is thrown if the text never shows up; the last screen is returned and the
            // caller's assert decides. With the default 20 seconds and 200 ms pauses, that is
            // roughly up to 100 "screen" commands.
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!Screen.Contains(text) && DateTime.UtcNow < until)
            {
                Task.Delay(200).Wait();
                Send("screen");
            }
            return Screen;
        }

        /// <summary>
        /// Returns an empty string until the host has created the log, so polling loops can call
        /// Contains from the very start.
        /// </summary>
        public string Logcat => File.Exists(LogcatPath) ? ReadShared(LogcatPath) : string.Empty;

        private string LogcatPath => Path.Combine(DataFolder, "logcat.txt");

        private static string ReadShared(string path)
        {
            // FileShare.ReadWrite lets the log be read while the host still holds it open for
            // writing.
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new StreamReader(stream).ReadToEnd();
        }

        private string ReadScreen()
        {
            var screen = new StringBuilder();
            string line;
            // Reading runs on a worker task so the wait below can give up. The loop stops at a
            // line that is exactly "> " or at end of stream when the host exits.
            var read = Task.Run(() =>
            {
                while ((line = process.StandardOutput.ReadLine()) != null && line != "> ")
                {
                    screen.AppendLine(line);
                }
            });
            if (!read.Wait(TimeSpan.FromSeconds(60)))
            {
                // The message includes whatever had been read before the 60 seconds ran out.
                throw new TimeoutException("The host printed no screen: " + screen);
            }
            return screen.ToString();
        }

        public void Dispose()
        {
            try
            {
                // Closing input after "quit" also gives the host end-of-input. A host still
                // running after 10 seconds is killed with its children, and an
                // InvalidOperationException on the way is ignored so the process object is still
                // disposed.
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
                if (!process.WaitForExit(10000))
                {
                    process.Kill(true);
                }
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
        }
    }
}
