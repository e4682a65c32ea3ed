using System;
using System.IO;
using System.Linq;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Extension
{
    /// <summary>
    /// Copying and removing the files of one kind in a folder tree.
    /// </summary>
    public static class DirectoryExtensions
    {
        /// <summary>
        /// Copies the files with the extension (".mproj") from the source tree into the same
        /// subfolders of the destination, replacing files of the same name there.
        /// </summary>
        public static void Copy(string sourceDirectory, string destinationDirectory, string extension)
        {
            if (!Directory.Exists(sourceDirectory))
            {
                return;
            }

            foreach (var sourceFile in Directory.EnumerateFiles(sourceDirectory, "*", SearchOption.AllDirectories))
            {
                if (!HasExtension(sourceFile, extension))
                {
                    continue;
                }

                var relativePath = Path.GetRelativePath(sourceDirectory, sourceFile);
                var destinationFile = Path.Combine(destinationDirectory, relativePath);
                Directory.CreateDirectory(Path.GetDirectoryName(destinationFile));
                File.Copy(sourceFile, destinationFile, true);
            }
        }

        /// <summary>
        /// Deletes the files with the extension in the tree, then the folders left empty,
        /// including the top one. Files and folders that cannot be deleted are left in place.
        /// </summary>
        public static void DeleteAccessibleEntities(string path, string extension)
        {
            if (!Directory.Exists(path))
            {
                return;
            }

            foreach (var file in Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories).ToList())
            {
                if (!HasExtension(file, extension))
                {
                    continue;
                }

                try
                {
                    File.Delete(file);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                }
            }

            var folders = Directory.EnumerateDirectories(path, "*", SearchOption.AllDirectories)
                .OrderByDescending(folder => folder.Length)
                .Append(path)
                .ToList();
            foreach (var folder in folders)
            {
                try
                {
                    if (!Directory.EnumerateFileSystemEntries(folder).Any())
                    {
                        Directory.Delete(folder);
                    }
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                }
            }
        }

        private static bool HasExtension(string file, string extension)
        {
            return string.IsNullOrEmpty(extension)
                || string.Equals(Path.GetExtension(file), extension, StringComparison.OrdinalIgnoreCase);
        }
    }
}
