// Stand-in for Xamarin.Essentials.VersionTracking: the app's version is the host's entry assembly's.
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        private static AssemblyName App => (Assembly.GetEntryAssembly() ?? typeof(VersionTracking).Assembly).GetName();

        public static string CurrentVersion => DeviceInfo.Setting("APP_VERSION", App.Version?.ToString(3));
        public static string CurrentBuild => DeviceInfo.Setting("APP_BUILD", App.Version?.Revision.ToString());
    }
}
