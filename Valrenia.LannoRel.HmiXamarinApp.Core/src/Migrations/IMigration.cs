using SQLite;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Migrations
{
    /// <summary>
    /// One step of the app's data layout, applied once in the order of the versions.
    /// </summary>
    public interface IMigration
    {
        int Version { get; }

        string Name { get; }

        void Apply(SQLiteConnection connection);
    }
}
