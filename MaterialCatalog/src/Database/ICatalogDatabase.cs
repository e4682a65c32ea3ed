/*
 * Declares the catalog queries over a SQLite database. Every member but GetCount returns a Result:
 * materials are looked up by id or article, and filter entries by filter id.
 */
using System.Collections.Generic;
using MaterialCatalog.MicroORM;
using Microsoft.Data.Sqlite;

namespace MaterialCatalog.Database
{
    /// <summary>
    /// accesses the sqlite database and provides the content
    /// </summary>
    public interface ICatalogDatabase
    {
        Result<int> LoadTranslations();
        

        Result<string> LoadProperties();
        

        Result<int> LoadResistance();
        
        Result<int> LoadFilters();

        Result<int> LoadFilterEntries(int filterId);

        Result<int> GetMatfilesByArticle(string materialArticle);

        Result<int> GetMatfilesByMaterialId(int materialId);

        // returns the safetylevels for this material
        Result<int> GetMaterialResistanceByMaterialId(int materialId);

        Result<int> GetLinkedAccessoriesShallow(int materialId);

        Result<int> GetMaterialById(int materialId);

        Result<int> GetMaterialByArticle(string materialArticle);

        /// <summary>
        /// Counts the rows of a select, with optional where parameters and debug output.
        /// </summary>
        int GetCount(string select, IReadOnlyDictionary<string, object> whereParams = null, bool debugPrint = false);
        /// <summary>
        /// keyExtractor reads a key of type T and dataExtractor a value of type D from each reader
        /// row. The Result is typed by the key.
        /// </summary>
        Result<T> GetTableDataItemsForSelect<T, D>(IKeyExtractor<T> keyExtractor, IKeyExtractor<D> dataExtractor,
            string tableName, string idFieldName, string select, 
            IReadOnlyDictionary<string, object> whereParams = null, bool debugPrint = false);
    }
}
