/*
 * Opens sqlite-net connections; passing false stores DateTime values as text rather than ticks.
 */
using Valrenia.LannoRel.HmiXamarinApp.Core.Repositories;
using Xamarin.Essentials;
using SQLite;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Dependencies
{
    public class DroidDatabase : IDatabase
    {
        public SQLiteConnection GetConnection(string path)
        {
            return new SQLiteConnection(path, false);
        }
    }
}
