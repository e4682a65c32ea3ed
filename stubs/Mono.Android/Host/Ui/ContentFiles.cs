// Stands in for the phone's document providers: host files handed to the app as content: URIs (a picked image, an opened .mproj).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AndroidHost.Ui
{
    public static class ContentFiles
    {
        public const string Authority = "androidhost.documents";

        private static readonly object sync = new object();
        private static readonly List<Entry> entries = new List<Entry>();

        /// <summary>
        /// A content: URI the app can open, query (_display_name, _data) and look up in the media store;
        /// its document id is "file:N".
        /// </summary>
        public static Android.Net.Uri Publish(string path)
        {
            var full = Path.GetFullPath(path);
            lock (sync)
            {
                var entry = entries.FirstOrDefault(e => e.Path == full);
                if (entry == null)
                {
                    entry = new Entry((entries.Count + 1).ToString(), full);
                    entries.Add(entry);
                }
                return Android.Net.Uri.Parse("content://" + Authority + "/document/"
                    + Android.Net.Uri.Encode("file:" + entry.Id, string.Empty) + "/" + Android.Net.Uri.Encode(Path.GetFileName(full), string.Empty));
            }
        }

        /// <summary>
        /// The file behind a file: URI or a published content: URI; null for anything else.
        /// </summary>
        public static string PathOf(Android.Net.Uri uri)
        {
            return EntryOf(uri)?.Path;
        }

        internal static Entry EntryOf(Android.Net.Uri uri)
        {
            if (uri == null)
            {
                return null;
            }
            if (uri.Scheme == "file")
            {
                return new Entry(null, uri.Path);
            }
            if (uri.Scheme == "content" && uri.Authority == Authority && uri.PathSegments.Count >= 2)
            {
                var id = DocumentId(uri);
                return id != null && id.StartsWith("file:", StringComparison.Ordinal) ? ById(id.Substring(5)) : null;
            }
            return null;
        }

        internal static string DocumentId(Android.Net.Uri uri)
        {
            var segments = uri.PathSegments;
            return segments.Count >= 2 && segments[0] == "document" ? segments[1] : null;
        }

        internal static Entry ById(string id)
        {
            lock (sync)
            {
                return entries.FirstOrDefault(e => e.Id == id);
            }
        }

        internal static string MimeTypeOf(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".png":
                    return "image/png";
                case ".jpg":
                case ".jpeg":
                    return "image/jpeg";
                case ".pdf":
                    return "application/pdf";
                case ".zip":
                    return "application/zip";
                default:
                    return "application/octet-stream";
            }
        }

        internal sealed class Entry
        {
            public Entry(string id, string path)
            {
                Id = id;
                Path = path;
            }

            public string Id { get; }

            public string Path { get; }
        }
    }
}
