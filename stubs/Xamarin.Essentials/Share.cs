// Stands in for Xamarin.Essentials.Share (Android): sharing files becomes an ACTION_SEND chooser started on the current activity.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Essentials
{
    public class ShareMultipleFilesRequest
    {
        public string Title { get; set; }

        public List<ShareFile> Files { get; set; } = new List<ShareFile>();
    }

    public static class Share
    {
        /// <summary>
        /// One file goes as ACTION_SEND with the file as its stream extra, several as
        /// ACTION_SEND_MULTIPLE; every file is also in the intent's clip data (which carries the read
        /// grant). Wrapped in a chooser with the request's title.
        /// </summary>
        public static Task RequestAsync(ShareMultipleFilesRequest request)
        {
            var files = request.Files ?? new List<ShareFile>();
            var uris = files.Select(f => Android.Net.Uri.FromFile(new Java.IO.File(f.FullPath))).ToList();
            var types = files.Select(f => f.ContentType).Distinct().ToList();

            var intent = new Intent(uris.Count == 1 ? Intent.ActionSend : Intent.ActionSendMultiple);
            intent.SetType(types.Count == 1 ? types[0] : "*/*");
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            if (uris.Count == 1)
            {
                intent.PutExtra(Intent.ExtraStream, uris[0]);
            }
            if (uris.Count > 0)
            {
                var clip = ClipData.NewRawUri(request.Title ?? string.Empty, uris[0]);
                foreach (var uri in uris.Skip(1))
                {
                    clip.AddItem(new ClipData.Item(uri));
                }
                intent.ClipData = clip;
            }
            if (!string.IsNullOrEmpty(request.Title))
            {
                intent.PutExtra(Intent.ExtraTitle, request.Title);
            }

            var chooser = Intent.CreateChooser(intent, request.Title ?? string.Empty);
            Platform.StartActivity(chooser);
            return Task.CompletedTask;
        }
    }
}
