/*
 * Loads catalog tables into in-memory dictionaries and turns them into filter models and
 * translated strings. BuildDefaultData fills translations, resistance and properties.
 * BuildFiltersDataOpt, or the obsolete BuildFiltersData, fills filters and their entries. Each
 * build opens its own connection from the factory and disposes it once the queries are done.
 * GetFilters, GetTranslationForId and GetValueKeyForId only read these caches, so multiLang, and
 * for GetFilters also filters, filtersEntry and property, must be loaded first. Both task-based
 * builders run on Task.Run, so callers await them before reading.
 */
using System.Collections.Generic;
using MaterialCatalog.Database;
using System.Threading.Tasks;
using System.Linq;
using MaterialCatalog.Public;
using MaterialCatalog.Model.Filter;
using MaterialCatalog.Logger;

using FilterEntryKey = System.Int32;
using FilterKey = System.Int32;
using MaterialCatalog.MicroORM;
namespace MaterialCatalog.Database
{
    public class CatalogRepository
    {
        static readonly IMaterialCatalogLogger Logger = LoggerFactory.GetLogger();
        private CatalogDatabaseFactory _db;
        public MicroORM.Result<int> multiLang;
        public MicroORM.Result<string> property;
        public MicroORM.Result<int> filters;
        /// <summary>
        /// Entry results grouped by their filter_id column, one group per loaded filter.
        /// </summary>
        public readonly IDictionary<FilterKey, MicroORM.Result<int>> filtersEntry = DictionaryFactory.CreateOrderedDictionary<FilterKey, MicroORM.Result<int>>();
        /// <summary>
        /// Every loaded filter entry by its filter_entry_id, across all filters.
        /// </summary>
        public readonly IDictionary<FilterEntryKey, MicroORM.Record<int>> filterEntriesAll = DictionaryFactory.CreateOrderedDictionary<FilterEntryKey, MicroORM.Record<int>>();
        /// <summary>
        /// Resistance rows grouped by their property_key string, each group being a result of that
        /// table.
        /// </summary>
        public readonly IDictionary<string, MicroORM.Result<int>> resistance = DictionaryFactory.CreateOrderedDictionary<string, MicroORM.Result<int>>();
        /// <summary>
        /// Flat view of resistance keyed by the property key and the inner key of its group joined
        /// with a double underscore.
        /// </summary>
        public readonly IDictionary<string, MicroORM.Record<int>> resistanceCache = DictionaryFactory.CreateOrderedDictionary<string, MicroORM.Record<int>>();
        private readonly ITranslationLanguagePriority _languagePriority;

        public ITranslationLanguagePriority LanguagePriority
        {
            get
            {
                return _languagePriority;
            }
        }

        /// <summary>
        /// False while BuildDefaultData is reloading and true once it has finished; the filter
        /// builders never change it.
        /// </summary>
        public bool IsCacheReady
        {
            get;
            protected set;
        }

        public CatalogRepository(CatalogDatabaseFactory database, ITranslationLanguagePriority languagePriority)
        {
            _db = database;
            _languagePriority = languagePriority;
        }

        public Task BuildDefaultData(bool force = false)
        {
            return Task.Run(() =>
            {
                // Without force, a call after a finished load does nothing; force reloads
                // translations, resistance and properties.
                if (force || !IsCacheReady)
                {
                    // The resistance dictionaries are cleared first because the loops below only
                    // add to them; multiLang and property are simply replaced.
                    resistance.Clear();
                    resistanceCache.Clear();
                    IsCacheReady = false;
                    using (var db = _db.GetConnectedDatabase("Repository"))
                    {
                        multiLang = db.LoadTranslations();
                        Result<FilterEntryKey> cacheResistance = db.LoadResistance();
                        foreach (var kvp in cacheResistance)
                        {
                            var map = kvp.Value;
                            // Groups each resistance row by its property_key column. A new group
                            // reuses the row's table and id column names.
                            var resistanceKey = map.getFieldString("property_key");
                            Result<int> resistanceMapById;
                            if (!resistance.TryGetValue(resistanceKey, out resistanceMapById))
                            {
                                resistanceMapById = new MicroORM.Result<int>(map.TableName, map.IdFieldName);
                                resistance.Add(resistanceKey, resistanceMapById);
                            }

                            resistanceMapById.Add(map);
                        }
                        foreach (var kvp in resistance)
                        {
                            var resKey = kvp.Key;
                            var map = kvp.Value;
                            foreach (var innerkvp in map)
                            {
                                var resistanceId = innerkvp.Key;
                                var val = innerkvp.Value;
                                // For example, group "gloss" holding inner key 7 gives the cache
                                // key "gloss__7".
                                resistanceCache.Add($"{resKey}__{resistanceId}", val);
                            }
                        }
                        property = db.LoadProperties();
                    }
                    IsCacheReady = true;
                }
            });
        }

        /// <summary>
        /// Issues one LoadFilterEntries query per filter on a single connection. Unlike
        /// BuildFiltersDataOpt, it adds to filtersEntry and filterEntriesAll without clearing them
        /// first.
        /// </summary>
        [System.Obsolete("use Repository.BuildFiltersDataOpt")]
        public void BuildFiltersData()
        {
            // use the sinle instance of db and add it to filters query
            using (var db = _db.GetConnectedDatabase("Repository"))
            {
                filters = db.LoadFilters();
                foreach (var kvp in filters)
                {
                    var filterId = kvp.Key;
                    var filterEntryMap = db.LoadFilterEntries(filterId);
                    filtersEntry.Add(filterId, filterEntryMap);
                    foreach (var innerkvp in filterEntryMap)
                    {
                        filterEntriesAll.Add(innerkvp.Key, innerkvp.Value);
                    }
                }
            }
        }

        // same as BuildFiltersData but from one select All
        public Task BuildFiltersDataOpt()
        {
            // use the sinle instance of db and add it to filters query
            return Task.Run(() =>
            {
                // Both dictionaries are rebuilt from scratch on every call.
                this.filtersEntry.Clear();
                this.filterEntriesAll.Clear();
                Result<int> filterEntryMap = null;
                // Only the two queries need the connection; grouping happens after it is disposed.
                using (var db = _db.GetConnectedDatabase("Repository"))
                {
                    filters = db.LoadFilters();
                    filterEntryMap = db.LoadFilterEntries2();
                }

                // Every loaded filter gets a group, possibly empty, so GetFilters skips no filter
                // built this way.
                foreach (var kvp in filters)
                {
                    var filterId = kvp.Key;
                    if (!filtersEntry.ContainsKey(filterId))
                    {
                        filtersEntry.Add(filterId, new MicroORM.Result<int>("filter_entry", "filter_entry_id"));
                    }
                }
                foreach (var innerkvp in filterEntryMap)
                {
                    filterEntriesAll.Add(innerkvp.Key, innerkvp.Value);
                    // Value throws when an entry's filter_id is NULL, so every entry row needs
                    // one. Entries whose filter was not loaded stay in filterEntriesAll but join
                    // no group.
                    var filterId = innerkvp.Value.getFieldInt("filter_id").Value;
                    if (filtersEntry.ContainsKey(filterId))
                    {
                        filtersEntry[filterId].Add(innerkvp.Value);
                    }
                }
            });
        }

        public List<Filter> GetFilters()
        {
            var list = new List<Filter>();
            foreach (var filterKey in filters)
            {
                Record<int> filterRecord = filterKey.Value;
                var filterId = filterRecord.getId();
                Result<FilterEntryKey> filterEntries;
                // Filters without a group in filtersEntry are logged and left out of the list.
                if (!filtersEntry.TryGetValue(filterId, out filterEntries))
                {
                    Logger.Debug($"Warning: no filter entries for filter {filterRecord}");
                    continue;
                }
                var filterName = GetTranslationForId(filterRecord, "filter_name__t9n");
                var propertyKey = filterRecord.getFieldString("property_key");
                // The filter's property_key must name a loaded property; that property's
                // property_type is only the starting type of the filter.
                var property = this.property[propertyKey];
                // A NULL filter_order becomes int.MaxValue, the largest sort id. is_single_choice
                // is true only for the exact text SINGLE_CHOICE.
                var filter = new Filter
                {
                    id = filterId,
                    sort_id = filterRecord.getFieldInt("filter_order") ?? int.MaxValue,
                    key = propertyKey,
                    name = filterName,
                    type = property.getFieldString("property_type"),
                    is_free_range = filterRecord.getFieldBool("is_free_range"),
                    is_single_choice = "SINGLE_CHOICE".Equals(filterRecord.getFieldString("filter_choice")),
                    options = new List<FilterEntry>()
                };

                foreach (var fitlerEntryKey in filterEntries)
                {
                    Record<FilterEntryKey> filterEntryRecord = fitlerEntryKey.Value;
                    var filterEntryId = filterEntryRecord.getId();
                    // The name falls back to filter_entry_name, and then to the id as text, only
                    // when the translation is null or empty. An untranslated marker such as
                    // <<NT:...>> is not empty, so it is kept.
                    var name = GetTranslationForId(filterEntryRecord, "filter_entry_name__t9n");
                    if (string.IsNullOrEmpty(name))
                    {
                        name = filterEntryRecord.getFieldString("filter_entry_name");
                    }
                    if (string.IsNullOrEmpty(name))
                    {
                        name = filterEntryId.ToString();
                    }

                    var sortId = filterEntryRecord.getFieldInt("filter_entry_order") ?? int.MaxValue;
                    var description = GetTranslationForId(filterEntryRecord, "filter_entry_description__t9n");
                    // Each entry overwrites filter.type with its expression_type, so the last
                    // entry's value wins; a filter with no entries keeps property_type.
                    filter.type = filterEntryRecord.getFieldString("expression_type");
                    filter.options.Add(new FilterEntry
                    {
                        id = filterEntryId,
                        key = filterEntryRecord.getFieldString("value_key"),
                        sort_id = sortId,
                        name = name,
                        description = description,
                        expression_type = filterEntryRecord.getFieldString("expression_type")
                    });
                    filter.key = propertyKey;
                }
                list.Add(filter);
            }
            Logger.Debug("GetFilters: " + list.Count.ToString());
            return list;
        }

        /// <summary>
        /// Returns the value_key column of the translation record whose id sits in field key. It
        /// returns null when the record, the field, a non-zero id or a string value_key is missing.
        /// </summary>
        public string GetValueKeyForId<T>(Record<T> sourceMap, string key)
        {
            if (sourceMap == null || key == null)
                return null;
            var transId = sourceMap.getFieldIntNullable(key);
            if (!transId.HasValue || transId.Value == 0)
            {
                return null;
            }

            Record<FilterEntryKey> m;
            if (!multiLang.TryGetValue(transId.Value, out m))
                return null;
            else
            {
                object obj;
                if (m.TryGetValue("value_key", out obj) && obj is string)
                {
                    return obj as string;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Resolves a translation id held in field key to text, trying languages in the order given
        /// by the language priority.
        /// </summary>
        public string GetTranslationForId<T>(Record<T> sourceMap, string key)
        {
            if (sourceMap == null || key == null)
                return null;
            var transId = sourceMap.getFieldIntNullable(key);
            if (!transId.HasValue || transId.Value == 0)
            {
                // When the field holds no usable id but its text is "size", the first translation
                // record with category size stands in and its translation_id is used.
                if ((sourceMap.getFieldString(key) == "size"))
                {
                    var record = multiLang.Values.Where(x => x.getFieldString("category") == "size").FirstOrDefault();
                    if (record != null)
                        transId = record.getFieldIntNullable("translation_id");
                }

                if (!transId.HasValue || transId.Value == 0)
                    return null;
            }
            object obj = null;
            Record<FilterEntryKey> m;
            // An id with no translation record yields a marker: field filter_name__t9n holding 42
            // gives <<NT:filter_name__t9n=42>>.
            if (!multiLang.TryGetValue(transId.Value, out m))
                return $"<<NT:{key}={transId.Value}>>";
            else
            {
                string val = null;
                bool found = false;

                // Tries the primary, secondary and fallback language columns in turn and returns
                // the first non-empty string. A NULL column fails the string test and counts as
                // absent, while an empty string sets found.
                if (m.TryGetValue(_languagePriority.PrimaryLanguageCode(), out obj) && obj is string)
                {
                    val = obj as string;
                    found = true;

                    if (!string.IsNullOrEmpty(val))
                    {
                        return val;
                    }
                }

                if (m.TryGetValue(_languagePriority.SecondaryLanguageCode(), out obj) && obj is string)
                {
                    val = obj as string;
                    found = true;

                    if (!string.IsNullOrEmpty(val))
                    {
                        return val;
                    }
                }

                if (m.TryGetValue(_languagePriority.FallbackLanguageCode(), out obj) && obj is string)
                {
                    val = obj as string;
                    found = true;

                    if (!string.IsNullOrEmpty(val))
                    {
                        return val;
                    }
                }

                // if we did find empty string in the translation DB, then just return "" and not our secial marker for 
                // untranslated strings
                val = found ? string.Empty : $"<<{m["category"]}_{m["translation_id"]}:{_languagePriority.PrimaryLanguageCode()}>>";
                // The marker built when no language column exists reads, for category filter,
                // translation_id 15 and primary code de, as <<filter_15:de>>.
                return val;
            }
        }

    }
}
