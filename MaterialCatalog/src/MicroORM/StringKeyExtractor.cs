/*
 * Reads a key column of a SQLite result row as text, through one shared stateless instance.
 */
using Microsoft.Data.Sqlite;

namespace MaterialCatalog.MicroORM
{
    public class StringKeyExtractor : IKeyExtractor<string>
    {
        public static readonly StringKeyExtractor Instance = new StringKeyExtractor();

        public string extract(SqliteDataReader src, int index)
        {
            return src.GetString(index);
        }
    }
}
