using SQLite;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Repositories
{
    /// <summary>
    /// Opens SQLite database files, creating them when missing.
    /// </summary>
    public class SQLiteDatabase : IDatabase
    {
        public SQLiteConnection GetConnection(string path)
        {
            return new SQLiteConnection(path, false);
        }
    }
}
