/*
 * Connects the Android Application to the shared IApplication lifecycle. Start creates and
 * initializes a static DroidXamarinServerBootstrap, and Suspend, Resume and InitJSBrindgeEngine
 * then pass on to it. Before Start they only update IsInBackground or do nothing, because of the
 * null-conditional calls. Stop hands back the bootstrap's own task.
 */
using Android.App;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using System.Threading.Tasks;


namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Dependencies
{
	public class ApplicationService : Android.App.Application, IApplication
    {
        public bool IsInBackground { get; private set; }

        /// <summary>
        /// Static, so every instance of this class shares the one bootstrap that Start creates.
        /// </summary>
        private static DroidXamarinServerBootstrap _bootstrap;

        /// <summary>
        /// Completes at once without doing any work.
        /// </summary>
        public Task InitDb()
        {
            return Task.CompletedTask;
        }

        public Task Resume()
        {
            IsInBackground = false;
            _bootstrap?.Resume();
            return Task.CompletedTask;
        }

        public async Task Start()
        {
            _bootstrap = new DroidXamarinServerBootstrap();
            await _bootstrap.Init();
        }

        public Task Stop()
        {
            return _bootstrap.Stop();
        }

        public Task Suspend()
        {
            IsInBackground = true;
            _bootstrap?.Pause();
            return Task.CompletedTask;
        }

        public Task InitJSBrindgeEngine()
        {
            _bootstrap?.InitJSBridgeEngine();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The device's API level as an integer, for example 33 on Android 13.
        /// </summary>
        public int SdkCode => (int)Android.OS.Build.VERSION.SdkInt;
    }
}
