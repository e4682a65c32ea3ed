// Stands in for Java.IO.File of Mono.Android: a path on the host's file system.
using System.Threading;

namespace Java.IO
{
    public partial class File : Java.Lang.Object
    {
        private static int tempCounter;

        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public string Name => System.IO.Path.GetFileName(Path);

        /// <summary>
        /// Creates an empty file named prefix + a number + suffix (".tmp" when null) in the folder.
        /// </summary>
        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            if (prefix == null || prefix.Length < 3)
            {
                throw new Java.Lang.IllegalArgumentException("Prefix string \"" + prefix + "\" too short: length must be at least 3");
            }
            var folder = directory?.Path ?? System.IO.Path.GetTempPath();
            System.IO.Directory.CreateDirectory(folder);
            while (true)
            {
                var number = System.Environment.TickCount64.ToString() + Interlocked.Increment(ref tempCounter);
                var path = System.IO.Path.Combine(folder, prefix + number + (suffix ?? ".tmp"));
                if (!System.IO.File.Exists(path))
                {
                    System.IO.File.WriteAllBytes(path, new byte[0]);
                    return new File(path);
                }
            }
        }

        /// <summary>
        /// The owner may write the file: clears the read-only flag.
        /// </summary>
        public bool SetWritable(bool writable)
        {
            if (!System.IO.File.Exists(Path))
            {
                return false;
            }
            var attributes = System.IO.File.GetAttributes(Path);
            System.IO.File.SetAttributes(Path, writable
                ? attributes & ~System.IO.FileAttributes.ReadOnly
                : attributes | System.IO.FileAttributes.ReadOnly);
            return true;
        }

        public override string ToString()
        {
            return Path;
        }
    }
}
