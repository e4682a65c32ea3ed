// Stands in for Android.Provider of Mono.Android: the settings screens' actions, document ids and the media store's URIs.
using AndroidHost.Ui;

namespace Android.Provider
{
    public sealed partial class Settings : Java.Lang.Object
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";

        private Settings()
        {
        }
    }

    public sealed partial class DocumentsContract : Java.Lang.Object
    {
        private DocumentsContract()
        {
        }

        /// <summary>
        /// The document id of a document URI (content://authority/document/ID); throws for any other URI.
        /// </summary>
        public static string GetDocumentId(Android.Net.Uri documentUri)
        {
            return ContentFiles.DocumentId(documentUri) ?? throw new Java.Lang.IllegalArgumentException("Invalid URI: " + documentUri);
        }
    }

    public sealed partial class MediaStore : Java.Lang.Object
    {
        private MediaStore()
        {
        }

        public sealed partial class Images : Java.Lang.Object
        {
            private Images()
            {
            }

            public sealed partial class Media : Java.Lang.Object
            {
                private Media()
                {
                }

                public static Android.Net.Uri InternalContentUri { get; } = Android.Net.Uri.Parse("content://media/internal/images/media");

                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");
            }
        }
    }
}
