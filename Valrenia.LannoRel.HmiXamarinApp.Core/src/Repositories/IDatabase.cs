using SQLite;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Repositories
{
    public interface IDatabase
    {
        /// <summary>
        /// Opens a connection to the SQLite database file; the caller closes it.
        /// </summary>
        SQLiteConnection GetConnection(string path);
    }
}
