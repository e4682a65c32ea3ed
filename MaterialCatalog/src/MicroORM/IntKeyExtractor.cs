/*
 * Reads a key column of a SQLite result row as a 32-bit integer, through one shared instance.
 */
using Microsoft.Data.Sqlite;

namespace MaterialCatalog.MicroORM
{
    public class IntKeyExtractor : IKeyExtractor<int>
    {
        public static readonly IntKeyExtractor Instance = new IntKeyExtractor();

        public int extract(SqliteDataReader src, int index)
        {
            return src.GetInt32(index);
        }
    }
}
