using System.IO;
using SQLite;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Migrations
{
    /// <summary>
    /// Creates the projects folder in the app's personal folder.
    /// </summary>
    public class CreateProjectsFolderMigration : IMigration
    {
        public int Version => 1;

        public string Name => "CreateProjectsFolder";

        public void Apply(SQLiteConnection connection)
        {
            Directory.CreateDirectory(IOHelper.GetPersonalDirectoryPath(Constants.RootFolderName));
        }
    }
}
