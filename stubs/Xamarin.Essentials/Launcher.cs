// Stands in for Xamarin.Essentials.Launcher (Android): opening a file becomes an ACTION_VIEW intent started on the current activity.
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Essentials
{
    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        /// <summary>
        /// Views the file with its content type, readable by the app that opens it.
        /// </summary>
        public static Task OpenAsync(OpenFileRequest request)
        {
            var uri = Android.Net.Uri.FromFile(new Java.IO.File(request.File.FullPath));
            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, request.File.ContentType);
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            Platform.StartActivity(intent);
            return Task.CompletedTask;
        }
    }
}
