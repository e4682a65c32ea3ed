using System.Collections.Generic;

namespace MaterialCatalog.MicroORM
{
    /// <summary>
    /// Rows of one query keyed by their id column, in the order the query returned them.
    /// </summary>
    public class Result<T> : OrderedDictionary<T, Record<T>>
    {
        public string TableName { get; }

        public string IdFieldName { get; }

        public Result(string tableName, string idFieldName)
        {
            TableName = tableName;
            IdFieldName = idFieldName;
        }

        /// <summary>
        /// Adds the record under its own id.
        /// </summary>
        public void Add(Record<T> record)
        {
            Add(record.IdField, record);
        }
    }
}
