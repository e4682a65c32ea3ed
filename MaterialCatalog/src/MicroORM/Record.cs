using System;
using System.Collections.Generic;
using System.Globalization;

namespace MaterialCatalog.MicroORM
{
    /// <summary>
    /// One row: column name to value, in the column order of the query.
    /// </summary>
    public class Record<T> : OrderedDictionary<string, object>
    {
        public string TableName { get; }

        public string IdFieldName { get; }

        public T IdField { get; }

        protected Record(string tableName, string idFieldName, T idField, IDictionary<string, object> fields)
            : base(fields)
        {
            TableName = tableName;
            IdFieldName = idFieldName;
            IdField = idField;
        }

        /// <summary>
        /// Creates the record and, when a Result is given, adds it there under its id.
        /// </summary>
        public static Record<T> CreateInstance(string tableName, string idFieldName, T idField, IDictionary<string, object> fields, Result<T> addTo)
        {
            var record = new Record<T>(tableName, idFieldName, idField, fields);
            addTo?.Add(record);
            return record;
        }

        public T getId()
        {
            return IdField;
        }

        /// <summary>
        /// Returns null for a missing column or a NULL value; other values as invariant text.
        /// </summary>
        public string getFieldString(string key)
        {
            object value;
            if (!TryGetValue(key, out value) || value == null)
            {
                return null;
            }
            return value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public int? getFieldInt(string key)
        {
            return getFieldIntNullable(key);
        }

        /// <summary>
        /// Returns null for a missing column, a NULL value or text that is not a number.
        /// </summary>
        public int? getFieldIntNullable(string key)
        {
            object value;
            if (!TryGetValue(key, out value) || value == null)
            {
                return null;
            }
            if (value is string text)
            {
                int parsed;
                return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) ? parsed : (int?)null;
            }
            if (value is IConvertible)
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            return null;
        }

        /// <summary>
        /// True for a non-zero number, for true, and for the texts "1" and "true".
        /// </summary>
        public bool getFieldBool(string key)
        {
            object value;
            if (!TryGetValue(key, out value) || value == null)
            {
                return false;
            }
            if (value is string text)
            {
                return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
            }
            if (value is IConvertible)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            }
            return false;
        }

        public override string ToString()
        {
            return TableName + "[" + IdFieldName + "=" + IdField + "]";
        }
    }
}
