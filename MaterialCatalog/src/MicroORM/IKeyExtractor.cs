/*
 * Turns one column of a SqliteDataReader row into a value of type T for the catalog queries.
 */
using Microsoft.Data.Sqlite;

namespace MaterialCatalog.MicroORM
{
    public interface IKeyExtractor<T>
    {
        T extract(SqliteDataReader src, int index);
    }
}
