// Stands in for Android.Content.ContentResolver of Mono.Android: opens and queries file: URIs and the content: URIs of files the host published.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Database;
using AndroidHost.Ui;

namespace Android.Content
{
    public partial class ContentResolver : Java.Lang.Object
    {
        public const string SchemeContent = "content";

        internal static readonly ContentResolver Shared = new ContentResolver();

        internal ContentResolver()
        {
        }

        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            var path = ContentFiles.PathOf(uri);
            if (path == null || !File.Exists(path))
            {
                throw new FileNotFoundException("No content provider: " + uri, path);
            }
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        /// <summary>
        /// Rows for the file a URI names (columns _id, _display_name, _data, _size, mime_type); a media-store
        /// URI with the selection "_id=?" finds a published file by its id. Null for an unknown URI.
        /// </summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var files = new List<ContentFiles.Entry>();
            if (selection != null && selection.Replace(" ", string.Empty) == "_id=?" && selectionArgs?.Length == 1)
            {
                var entry = ContentFiles.ById(selectionArgs[0]);
                if (entry != null)
                {
                    files.Add(entry);
                }
            }
            else
            {
                var entry = ContentFiles.EntryOf(uri);
                if (entry == null)
                {
                    return null;
                }
                files.Add(entry);
            }
            // A null projection gives only these five columns here, where Android gives every
            // column the provider has.
            var columns = projection ?? new[] { "_id", "_display_name", "_data", "_size", "mime_type" };
            var rows = files.Select(f => columns.Select(c => c switch
            {
                "_id" => f.Id,
                "_display_name" => Path.GetFileName(f.Path),
                "_data" => f.Path,
                "_size" => File.Exists(f.Path) ? new FileInfo(f.Path).Length.ToString() : null,
                "mime_type" => ContentFiles.MimeTypeOf(f.Path),
                _ => null
            }).ToArray()).ToList();
            return new RowsCursor(columns, rows);
        }

        private sealed class RowsCursor : Java.Lang.Object, ICursor
        {
            private readonly string[] columns;
            private readonly List<string[]> rows;

            public RowsCursor(string[] columns, List<string[]> rows)
            {
                this.columns = columns;
                this.rows = rows;
            }

            public int Count => rows.Count;

            public int Position { get; private set; } = -1;

            public bool MoveToFirst()
            {
                Position = 0;
                return rows.Count > 0;
            }

            public int GetColumnIndex(string columnName)
            {
                return Array.IndexOf(columns, columnName);
            }

            public int GetColumnIndexOrThrow(string columnName)
            {
                var index = GetColumnIndex(columnName);
                if (index < 0)
                {
                    throw new Java.Lang.IllegalArgumentException("column '" + columnName + "' does not exist");
                }
                return index;
            }

            public string GetString(int columnIndex)
            {
                if (Position < 0 || Position >= rows.Count)
                {
                    // Android throws a CursorIndexOutOfBoundsException here; this stub throws
                    // .NET's IndexOutOfRangeException, which a catch for the Android type does not
                    // take.
                    throw new IndexOutOfRangeException("Index " + Position + " requested, with a size of " + rows.Count);
                }
                return rows[Position][columnIndex];
            }
        }
    }
}
