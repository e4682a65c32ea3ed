// Stands in for Microsoft.AppCenter.AppCenter: starting the analytics and crash services, which record locally instead of sending.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly object gate = new object();
        private static readonly List<string> records = new List<string>();
        private static readonly HashSet<Type> started = new HashSet<Type>();
        private static readonly JsonSerializerOptions LineOptions =
            new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>
        /// Stand-in extension point for the host: every line recorded in this run (also appended to
        /// appcenter/appcenter.log in the host data folder).
        /// </summary>
        public static IReadOnlyList<string> Records
        {
            get
            {
                lock (gate)
                {
                    return records.ToList();
                }
            }
        }

        /// <summary>
        /// Starts the given services (Analytics, Crashes); later calls add services.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            lock (gate)
            {
                foreach (var service in services ?? Array.Empty<Type>())
                {
                    started.Add(service);
                }
            }
            Record("Start", string.Join(",", (services ?? Array.Empty<Type>()).Select(s => s.Name)), null);
        }

        internal static bool IsStarted(Type service)
        {
            lock (gate)
            {
                return started.Contains(service);
            }
        }

        /// <summary>
        /// One tab-separated line: time, kind, name, properties as JSON.
        /// </summary>
        internal static void Record(string kind, string name, IDictionary<string, string> properties)
        {
            var line = string.Join("\t",
                DateTime.UtcNow.ToString("o"),
                kind,
                (name ?? string.Empty).Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' '),
                JsonSerializer.Serialize(properties ?? new Dictionary<string, string>(), LineOptions));
            lock (gate)
            {
                records.Add(line);
                var path = Path.Combine(HostDataDir, "appcenter", "appcenter.log");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.AppendAllText(path, line + Environment.NewLine);
            }
        }

        /// <summary>
        /// ANDROID_HOST_DATA if set, else the same folder in the temp folder that the Android
        /// stand-in's Context uses.
        /// </summary>
        private static string HostDataDir =>
            Environment.GetEnvironmentVariable("ANDROID_HOST_DATA") is { Length: > 0 } dir
                ? dir
                : Path.Combine(Path.GetTempPath(), "android-host-data");
    }
}
