// Stands in for AndroidX.DocumentFile.Provider.DocumentFile of Xamarin.AndroidX.DocumentFile: the name and size of a document a URI names.
using System.IO;
using Android.Content;
using AndroidHost.Ui;

namespace AndroidX.DocumentFile.Provider
{
    public partial class DocumentFile : Java.Lang.Object
    {
        private DocumentFile(Android.Net.Uri uri)
        {
            Uri = uri;
        }

        public Android.Net.Uri Uri { get; }

        /// <summary>
        /// The display name: the file's name, else the URI's last path segment.
        /// </summary>
        public string Name
        {
            get
            {
                var path = ContentFiles.PathOf(Uri);
                return path != null ? Path.GetFileName(path) : Uri.LastPathSegment;
            }
        }

        public static DocumentFile FromSingleUri(Context context, Android.Net.Uri singleUri)
        {
            return new DocumentFile(singleUri);
        }
    }
}
