using System;
using System.IO;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Helpers
{
    /// <summary>
    /// Paths in the app's personal folder (System.Environment.SpecialFolder.Personal), where the
    /// app keeps its data and projects, and sending such files by e-mail.
    /// </summary>
    public abstract class IOHelper
    {
        /// <summary>
        /// The personal folder, created when it does not exist yet.
        /// </summary>
        public static string PersonalFolderPath =>
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);

        /// <summary>
        /// Path of a folder in the personal folder; the folder itself may not exist yet.
        /// </summary>
        public static string GetPersonalDirectoryPath(string directoryName)
        {
            return string.IsNullOrEmpty(directoryName)
                ? PersonalFolderPath
                : Path.Combine(PersonalFolderPath, directoryName);
        }

        /// <summary>
        /// Path of a file in a folder of the personal folder; an empty subfolder means the personal
        /// folder itself.
        /// </summary>
        public static string GetFilePath(string fileName, string subfolder)
        {
            return Path.Combine(GetPersonalDirectoryPath(subfolder), fileName);
        }

        public string GetDirectoryPath(string directoryName)
        {
            return GetPersonalDirectoryPath(directoryName);
        }

        public string GetFilePath(string fileName)
        {
            return GetFilePath(fileName, string.Empty);
        }

        /// <summary>
        /// Sends the file of the personal folder as an e-mail attachment.
        /// </summary>
        public abstract void SendByEmail(string fileName, string wishListName);
    }
}
