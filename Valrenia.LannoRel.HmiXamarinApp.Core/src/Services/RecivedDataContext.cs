using System.IO;
using System.Threading.Tasks;
using MvvmCross;
using Newtonsoft.Json.Linq;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.DTO;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    /// <summary>
    /// A project file that the app was asked to open (a VIEW intent with a *.mproj file). It is
    /// kept until it can be opened: at once when the app runs, otherwise once the main page has
    /// loaded.
    /// </summary>
    public sealed class RecivedDataContext
    {
        /// <summary>
        /// Route on which the page is told to open a project file.
        /// </summary>
        public const string OpenProjectRoute = "/open-project";

        private readonly object gate = new object();
        private byte[] data;
        private string fileName;

        private RecivedDataContext()
        {
        }

        public static RecivedDataContext Current { get; } = new RecivedDataContext();

        public bool IsPresent
        {
            get
            {
                lock (gate)
                {
                    return data != null;
                }
            }
        }

        /// <summary>
        /// Keeps the file's content and name; a later file replaces one not yet opened.
        /// </summary>
        public void SetData(byte[] bytes, string name)
        {
            lock (gate)
            {
                data = bytes;
                fileName = Path.GetFileName(name);
            }
        }

        /// <summary>
        /// Stores the kept file in the app's projects folder under a name not yet taken there and
        /// tells the page to open it. Does nothing when no file is kept.
        /// </summary>
        public async Task OpenRecivedProject()
        {
            byte[] bytes;
            string name;
            lock (gate)
            {
                if (data == null)
                {
                    return;
                }

                bytes = data;
                name = fileName;
                data = null;
                fileName = null;
            }

            var path = await Task.Run(() => Store(bytes, name));
            LannorelLogger.Instance.Debug($"Received project stored: {path}");

            var message = new JObject
            {
                ["name"] = Path.GetFileName(path),
                ["path"] = path,
            };
            await Mvx.IoCProvider.Resolve<JSBridgeEngine>().PushToUI(JSBridgeContainer.Create(OpenProjectRoute, message));
        }

        private static string Store(byte[] bytes, string name)
        {
            var folder = IOHelper.GetPersonalDirectoryPath(Constants.RootFolderName);
            Directory.CreateDirectory(folder);

            if (string.IsNullOrWhiteSpace(name))
            {
                name = "project" + Constants.ProjectFileExtension;
            }

            var baseName = Path.GetFileNameWithoutExtension(name);
            var extension = Path.GetExtension(name);
            var path = Path.Combine(folder, name);
            for (var copy = 1; File.Exists(path); copy++)
            {
                path = Path.Combine(folder, $"{baseName} ({copy}){extension}");
            }

            File.WriteAllBytes(path, bytes);
            return path;
        }
    }
}
