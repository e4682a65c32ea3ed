/*
 * Wraps one open SQLite connection and turns query rows into keyed results. Each public loader
 * builds SQL text and a parameter map, then hands them to GetTableDataItemsForKey or straight to
 * GetTableDataItemsForSelect. That method runs the query and stores each row as an ordered
 * field-name-to-value map under the value of the chosen id column. Two extractors set the typing,
 * one for the id column and one for all other columns, so the same reader loop serves int-keyed,
 * string-keyed and count-style queries. The connection is opened in the constructor and stays open
 * until Dispose, so queries run between the two.
 */
using MaterialCatalog.MicroORM;
using MaterialCatalog.Public;
using MaterialCatalog.Logger;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MaterialCatalog.Database
{
    /// <summary>
    /// Opens the connection it is given and closes and disposes it in Dispose, so instances are
    /// used in using blocks, as the repository does.
    /// </summary>
    public class CatalogDatabase : ICatalogDatabase, IDisposable
    {
        /// <summary>
        /// The column names carry the table name so they stay unambiguous when the query joins
        /// material_accessory. material_id is included because it is the key column the result is
        /// built on.
        /// </summary>
        public const string ShallowMaterialColumns = "\"material\".\"material_id\", \"material\".\"material_article\", \"material\".\"material_name\", \"material\".\"material_thumbnail\", \"material\".\"material_prio1\", \"material\".\"material_prio2\", \"material\".\"material_text_search\"";
        private readonly SqliteConnection connection;
        private readonly string callerId;
        static readonly IMaterialCatalogLogger Logger = LoggerFactory.GetLogger();

        public CatalogDatabase(SqliteConnection connection, string callerId = null)
        {
            this.connection = connection ?? throw new NullReferenceException("connection param may not be null");

            // convert null to empty string, so that we do not print null in the string concatenations that use this string
            this.callerId = callerId ?? string.Empty;

            // let's try to open the connection in the ctor, remember to close it in the Dispose
            connection.Open();
        }

        public void Dispose()
        {
            connection.Close();
            connection.Dispose();
        }

        public Result<int> LoadTranslations()
        {
            // Keys rows by translation_id and reads every other column through StringKeyExtractor;
            // NULL columns become null.
            return GetTableDataItemsForKey(IntKeyExtractor.Instance, StringKeyExtractor.Instance,
                "multilanguagestring", "translation_id");
        }

        public Result<string> LoadProperties()
        {
            // Keyed by the property_key string and ordered by property_order instead of by the
            // key.
            return GetTableDataItemsForKey(StringKeyExtractor.Instance, ObjectKeyExtractor.Instance,
                "property", "property_key", "property_order");
        }
        public Result<int> LoadResistance()
        {
            return GetTableDataItemsForKey(IntKeyExtractor.Instance, ObjectKeyExtractor.Instance,
                "resistance", "resistance_id");
        }


        public Result<int> LoadFilters()
        {
            return GetTableDataItemsForKey(IntKeyExtractor.Instance, ObjectKeyExtractor.Instance,
                "filter", "filter_id", "filter_order");
        }

        /// <summary>
        /// Loads the entries of all filters in one query, while LoadFilterEntries is limited to a
        /// single filter_id.
        /// </summary>
        public Result<int> LoadFilterEntries2()
        {
            return GetTableDataItemsForKey(IntKeyExtractor.Instance, ObjectKeyExtractor.Instance,
                "filter_entry", "filter_entry_id", "filter_entry_order");
        }

        public Result<int> LoadFilterEntries(int filterId)
        {
            // The $filter_id name matches the placeholder inside the where text, which
            // GetTableDataItemsForKey appends after WHERE.
            var whereParams = new Dictionary<string, object> { { "$filter_id", filterId } };
            return GetTableDataItemsForKey(IntKeyExtractor.Instance, ObjectKeyExtractor.Instance,
                "filter_entry", "filter_entry_id", "filter_entry_order", where: "filter_id = $filter_id", whereParams: whereParams);
        }

        public Result<int> GetMatfilesByArticle(string materialArticle)
        {
            var whereParams = new Dictionary<string, object> { { "$material_article", materialArticle } };
            // Goes straight to GetTableDataItemsForSelect because the query orders by file name
            // rather than by the key.
            return GetTableDataItemsForSelect(IntKeyExtractor.Instance, ObjectKeyExtractor.Instance,
                "matfile", "matfile_id", "select * from matfile  where matfile_article = $material_article order by matfile_filename",
                whereParams);
        }

        public Result<int> GetMatfilesByMaterialId(int materialId)
        {
            var whereParams = new Dictionary<string, object> { { "$material_id", materialId } };
            // select * over this join returns matfile_id twice, from mf and from lnk. The reader
            // loop keeps the first copy in the field map and logs a duplicate warning for the
            // second.
            return GetTableDataItemsForSelect(IntKeyExtractor.Instance, ObjectKeyExtractor.Instance,
                "matfile", "matfile_id", "select * from matfile mf join lnk_material_matfile lnk " +
                "on mf.matfile_id = lnk.matfile_id where lnk.material_id = $material_id order by mf.matfile_filename",
                whereParams);
        }

        public Result<int> GetMaterialResistanceByMaterialId(int materialId)
        {
            var whereParams = new Dictionary<string, object> { { "$material_id", materialId } };
            // Both extractors are IntKeyExtractor, so every non-NULL column, not only the key, is
            // read as an int, and NULL columns become 0.
            return GetTableDataItemsForSelect(IntKeyExtractor.Instance, IntKeyExtractor.Instance,
                "material_resistance", "resistance_predicate_properties_id", "select * from material_resistance " +
                " where material_id = $material_id order by resistance_id, printer_name__t9n, ink_name__t9n",
                whereParams);
        }


        public Result<int> GetMaterialById(int materialId)
        {
            var whereParams = new Dictionary<string, object> { { "$material_id", materialId } };
            return GetTableDataItemsForKey(IntKeyExtractor.Instance, ObjectKeyExtractor.Instance,
                "material", "material_id", where: "material_id = $material_id", whereParams: whereParams);
        }

        public Result<int> GetMaterialByArticle(string materialArticle)
        {
            var whereParams = new Dictionary<string, object> { { "material_article", materialArticle } };
            return GetTableDataItemsForKey(IntKeyExtractor.Instance, ObjectKeyExtractor.Instance,
                "material", "material_id", where: "material_article = $material_article",
                whereParams: whereParams);
        }

        /// <param name="idFieldName">name of the ID field in the DB table</param>
        /// <param name="where">where statement, if null will do full table scan</param>
        /// <returns>Dictionary of id->Map </returns>
        protected Result<T> GetTableDataItemsForKey<T, D>(IKeyExtractor<T> keyExtractor, IKeyExtractor<D> dataExtractor,
            string tableName, string idFieldName, string orderBy = null, string where = null, IReadOnlyDictionary<string, object> whereParams = null)
        {
            // Builds SELECT * FROM table [WHERE where] ORDER BY orderBy-or-id; for example,
            // LoadFilters gives SELECT * FROM filter ORDER BY filter_order. Table, where and order
            // text go in as written, and only the values in whereParams travel as SQL parameters.
            var select = new StringBuilder();
            select.Append("SELECT * FROM " + tableName);
            // A null, empty or blank where string leaves out the WHERE clause, so the whole table
            // is read.
            if (!string.IsNullOrEmpty(where) && !string.IsNullOrWhiteSpace(where))
            {
                select.Append(" WHERE " + where);
            }
            select.Append(" ORDER BY " + (orderBy ?? idFieldName));
            return GetTableDataItemsForSelect(keyExtractor, dataExtractor, tableName, idFieldName,
                select.ToString(), whereParams);
        }

        public int GetCount(string select, IReadOnlyDictionary<string, object> whereParams = null, bool debugPrint = false)
        {
            // Wraps the caller's query as a subquery, e.g. select Count(*) as count from (select *
            // from material), and passes empty table and id names. No column is named "", so the
            // int key stays 0 and the single row is stored without raising the missing-id
            // exception.
            var result = GetTableDataItemsForSelect(IntKeyExtractor.Instance, IntKeyExtractor.Instance, string.Empty, string.Empty,
                $"select Count(*) as count from ({select})", whereParams, debugPrint);
            // A NULL count reads as 0; -1 is returned only when the wrapped query yields no row at
            // all.
            if (result.Count > 0)
            {
                var map = result[0];
                var count = map.getFieldInt("count").GetValueOrDefault();
                Logger.DebugIf(debugPrint, $"{callerId} Count={count}");
                return count;
            }
            else
                return -1;
        }

        public List<string> GetTableFieldsNames(string tableName, Func<string, bool> predicat = null)
        {
            List<string> columnNames = new List<string>();
            using (SqliteCommand command = connection.CreateCommand())
            {
                // A table name cannot be bound as a parameter, so it is double-quoted with inner
                // quotes doubled: a"b becomes "a""b". A null name becomes an empty identifier.
                command.CommandText = $"PRAGMA table_info(\"{(tableName ?? string.Empty).Replace("\"", "\"\"")}\")";

                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        for (var i = 0; i < reader.FieldCount; i++)
                        {
                            var columnName = reader.GetName(i);
                            if ("name" == columnName)
                            {
                                columnNames.Add(reader.GetString(i));
                            }
                        }
                    }
                }
            }
            return predicat == null ? columnNames : columnNames.Where(predicat).ToList();
        }

        public bool GetExists(string select, IReadOnlyDictionary<string, object> whereParams = null, bool debugPrint = false)
        {
            // SQLite's exists() yields 1 when the inner query returns at least one row and 0
            // otherwise; as in GetCount, the row is stored under key 0.
            var result = GetTableDataItemsForSelect(IntKeyExtractor.Instance, IntKeyExtractor.Instance, string.Empty, string.Empty,
                $"select exists({select}) as flag", whereParams, debugPrint);
            if (result.Count > 0)
            {
                var map = result[0];
                var count = map.getFieldInt("flag").GetValueOrDefault();
                Logger.DebugIf(debugPrint, $"{callerId} Exists={count}");
                return count == 1;
            }
            else
                return false;
        }

        public Result<int> GetLinkedAccessoriesShallow(int materialId)
        {
            var whereParams = new Dictionary<string, object> { { "$material_id", materialId } };
            // Returns only the shallow columns of materials linked through material_accessory.
            // Rows are keyed by the linked material_id and ordered by both priorities, then by the
            // text search column.
            return GetTableDataItemsForSelect(IntKeyExtractor.Instance, ObjectKeyExtractor.Instance,
        "material", "material_id", "select " + ShallowMaterialColumns + " from material " +
        " join material_accessory on material.material_id = material_accessory.linked_material_id" +
        " where material_accessory.material_id = $material_id" +
        " order by material.material_prio1, material.material_prio2, material.material_text_search", whereParams);
        }


        /// <param name="select">the select statement to be executedt</param>
        /// <param name="keyExtractor">extractor of the type of the ID</param>
        /// <param name="idFieldName">ID name as in SQL table</param>
        /// <param name="whereParams">optional where parameters</param>
        /// <returns>Dictionary of id->Map </returns>
        public Result<T> GetTableDataItemsForSelect<T, D>(IKeyExtractor<T> keyExtractor, IKeyExtractor<D> dataExtractor,
            string tableName, string idFieldName, string select, IReadOnlyDictionary<string, object> whereParams = null, bool debugPrint = false)
        {
            // Logging happens only when debugPrint is set. The parameter values are logged on
            // their own because the SQL text holds only their placeholders.
            Logger.DebugIf(debugPrint, $"{callerId} Querying DB[{tableName}]: {select}");
            if (null != whereParams)
            {
                Logger.DebugIf(debugPrint, $"{callerId} Querying DB[{tableName}]: {String.Join(", ", whereParams.Select(kvp => kvp.Key + ": " + kvp.Value?.ToString()))}");
            }
            using (SqliteCommand command = connection.CreateCommand())
            {
                // Each whereParams entry is bound by its key as the parameter name for the
                // placeholders in select.
                if (null != whereParams && whereParams.Count > 0)
                {
                    foreach (var kvp in whereParams)
                    {
                        command.Parameters.AddWithValue(kvp.Key, kvp.Value);
                    }
                }
                command.CommandText = select;
                var retMap = new Result<T>(tableName, idFieldName);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    var lineNum = 0;
                    while (reader.Read())
                    {
                        // of filed names to field Objects
                        IDictionary<string, object> fieldValues = DictionaryFactory.CreateOrderedDictionary<string, object>();
                        // the Key of the record id value
                        T key = default(T);

                        // fill the key and the field->value map
                        for (var i = 0; i < reader.FieldCount; i++)
                        {
                            // Every column goes into the ordered map in reader order; the column
                            // named idFieldName is also taken as the record key.
                            var fieldName = reader.GetName(i);
                            // find the record Primery key field:
                            if (fieldName == idFieldName)
                            {
                                // key is overwritten by each column that carries the id name, so
                                // with duplicates it holds the last value while the map keeps the
                                // first.
                                key = keyExtractor.extract(reader, i);
                                if (fieldValues.ContainsKey(fieldName))
                                {
                                    Logger.Debug("Warning: duplicate field \"" + fieldName + "\" for \"" + select + "\"");
                                }
                                else
                                {
                                    fieldValues.Add(fieldName, key);
                                }
                            }
                            else
                            {
                                // NULL columns store default(D) without calling the extractor:
                                // null for object or string data, 0 for int data.
                                fieldValues.Add(fieldName, reader.IsDBNull(i) ? default(D) : dataExtractor.extract(reader, i));
                            }
                        }
                        // For value-type keys such as int this test is always true, so a query
                        // without the id column stores every row under 0. The exception below can
                        // only fire for reference keys, such as the string keys of LoadProperties,
                        // when the extractor leaves the key null.
                        if (key != null)
                        {
                            Record<T>.CreateInstance(tableName, idFieldName, key, fieldValues, retMap);
                        }
                        else
                        {
                            throw new ArgumentException($"GetTableDataItemsForKey {tableName} line[{lineNum}]: no {idFieldName} field.");
                        }
                        lineNum++;
                    }
                    return retMap;
                }
            }
        }
    }
}
