// Stands in for Xamarin.Essentials.FileBase/ReadOnlyFile/ShareFile: a file on the device with its content type.
using System.Collections.Generic;
using System.IO;

namespace Xamarin.Essentials
{
    public abstract class FileBase
    {
        /// <summary>
        /// Only these four extensions map to a type in this stub, and any other gets
        /// application/octet-stream. Xamarin.Essentials on Android asks the platform's MIME type
        /// map instead.
        /// </summary>
        private static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>
        {
            [".pdf"] = "application/pdf",
            [".png"] = "image/png",
            [".jpg"] = "image/jpeg",
            [".jpeg"] = "image/jpeg",
        };

        protected FileBase(string fullPath)
            : this(fullPath, null)
        {
        }

        /// <summary>
        /// Without a content type, the file's extension gives it (application/octet-stream for an
        /// unknown one).
        /// </summary>
        protected FileBase(string fullPath, string contentType)
        {
            FullPath = fullPath;
            ContentType = contentType
                ?? (ContentTypes.TryGetValue(Path.GetExtension(fullPath ?? string.Empty).ToLowerInvariant(), out var known)
                    ? known
                    : "application/octet-stream");
        }

        public string FullPath { get; }

        public string ContentType { get; }
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath)
            : base(fullPath)
        {
        }
    }

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath)
            : base(fullPath)
        {
        }

        public ShareFile(string fullPath, string contentType)
            : base(fullPath, contentType)
        {
        }
    }
}
