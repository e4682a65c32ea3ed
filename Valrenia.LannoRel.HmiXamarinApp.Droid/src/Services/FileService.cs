/*
 * Reports public external storage folders: Documents, Downloads, and a "POVX" subfolder of
 * Documents for logs. The paths are only built, not created.
 */
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using System.IO;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Services
{
    public class FileService : IFileService
    {
        public string MyDocumentsDirectory => Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments).AbsolutePath;
        public string DownloadDirectory => Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
        public string LogDirectory => Path.Combine(MyDocumentsDirectory, "POVX");
    }
}
