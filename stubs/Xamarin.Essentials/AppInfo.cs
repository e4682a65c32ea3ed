// Stands in for Xamarin.Essentials.AppInfo (Android): the app's package name from its context.
namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string PackageName => Platform.AppContext.PackageName;
    }
}
