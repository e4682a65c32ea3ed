using Microsoft.Data.Sqlite;

namespace MaterialCatalog.MicroORM
{
    /// <summary>
    /// Reads the value as SQLite stores it: long, double, string or byte[].
    /// </summary>
    public class ObjectKeyExtractor : IKeyExtractor<object>
    {
        public static readonly ObjectKeyExtractor Instance = new ObjectKeyExtractor();

        public object extract(SqliteDataReader src, int index)
        {
            return src.GetValue(index);
        }
    }
}
