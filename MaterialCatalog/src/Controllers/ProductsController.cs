/*
 * Answers catalog queries about materials: a paged, searched and filtered material list; one
 * material with its resistances, material files and accessories; the filter entries still
 * reachable under a selection; and competitor products for one manufacturer. Request values become
 * parenthesised SQL fragments through GenerateNonFilterConditions and through
 * GenerateFiltersConditions with BuildFilterCondition, which read filter metadata cached in the
 * repository; GenerateFiltersWhere then joins them with AND. Public methods open a connection from
 * the factory, run count and page queries, and turn each record into a Product through
 * SerializeProduct. Filter availability is probed by appending one candidate condition to a shared
 * WHERE builder, running a count or exists query, and cutting the builder back to a saved length.
 * The stopwatches and request counter are instance state shared by every call and feed only debug
 * logs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using MaterialCatalog.Database;
using MaterialCatalog.Database.Provision;
using MaterialCatalog.Logger;
using MaterialCatalog.Model.Product;
using MaterialCatalog.MicroORM;
using MaterialCatalog.MicroORM.Collections;
using MaterialCatalog.Public;
using System.Text.RegularExpressions;


namespace MaterialCatalog.Controllers
{
    public class ProductsController
    {

        /// <summary>
        /// May be null. SerializeProduct then keeps every material file; otherwise it keeps only
        /// files whose device code this manager reports as supported, and sets their device name.
        /// </summary>
        private readonly IMatfilePlatformAccessManager _matfilePlatformManager;
        /// <summary>
        /// Holds the cached filter metadata (filters, filtersEntry, filterEntriesAll), the property
        /// definitions, the resistance cache and the translation and value-key lookups that the
        /// query building and serialization rely on.
        /// </summary>
        private CatalogRepository _repo;
        /// <summary>
        /// Every public method opens its own connection from this factory inside a using block, so
        /// each connection is disposed when the request ends.
        /// </summary>
        private CatalogDatabaseFactory _db;
        
        /// <summary>
        /// A thumbnail name is combined with this folder, and the result becomes an image URL only
        /// when that file exists on disk.
        /// </summary>
        private readonly string _productImagesPath;
        /// <summary>
        /// When true, every probe query in the availability methods runs on a freshly opened and
        /// disposed connection instead of the connection passed in.
        /// </summary>
        private readonly bool _iOsConnectionFix;

        private readonly IMaterialCatalogLogger Logger = LoggerFactory.GetLogger();

        /// <summary>
        /// swatch times single steps and swatch2 times a whole public request. Both are shared by
        /// all calls on this instance, and nested methods restart swatch on their own.
        /// </summary>
        readonly Stopwatch swatch = new Stopwatch();
        readonly Stopwatch swatch2 = new Stopwatch();
        /// <summary>
        /// Incremented at the start of each public fetch and written into its START and END log
        /// lines, so the two lines of one request can be paired.
        /// </summary>
        int requestsCount = 0;
        /// <summary>
        /// Passed to Logger.DebugIf so that every probe WHERE clause is logged. It is set to true
        /// and never changed.
        /// </summary>
        readonly bool PERF_FILTER = true;

        /// <summary>
        /// Only stores the dependencies; none of them is checked here.
        /// </summary>
        public ProductsController(
            CatalogRepository repository,
            CatalogDatabaseFactory db,
            IMatfilePlatformAccessManager matfilePlatformManager,
            string productImagesPath,
            bool iOsConnectionFix
            )
        {
            _productImagesPath = productImagesPath;
            _iOsConnectionFix = iOsConnectionFix;
            _matfilePlatformManager = matfilePlatformManager;
            _repo = repository;
            _db = db;
        }

        /// <summary>
        /// Joins the general conditions first and then the filter conditions, all with AND. It
        /// returns null, not an empty builder, when both inputs are null or empty, which is why
        /// callers add "?? new StringBuilder()" or "?.ToString() ?? string.Empty". Example: general
        /// ["(A)"] and filters {3: "(B OR C)"} give "(A) AND (B OR C)".
        /// </summary>
        private StringBuilder GenerateFiltersWhere(List<string> conditionsGeneral, IDictionary<int, string> conditionsFilter)
        {
            if ((conditionsGeneral == null || conditionsGeneral.Count == 0)
                && (conditionsFilter == null || conditionsFilter.Count == 0))
            {
                return null;
            }

            // 4096 is only the initial capacity; the builder grows past it if needed.
            StringBuilder filtersWhere = new StringBuilder(string.Empty, 4096);
            if (conditionsGeneral != null && conditionsGeneral.Count > 0)
            {
                filtersWhere.Append(string.Join(" AND ", conditionsGeneral));
            }

            if (conditionsFilter != null && conditionsFilter.Count > 0)
            {
                // The separator is written only after general conditions, so a clause built from
                // filters alone does not start with AND.
                if (filtersWhere.Length > 0)
                {
                    filtersWhere.Append(" AND ");
                }

                // Filter conditions are written in the dictionary's value order, which is the
                // order of the request's filters.
                filtersWhere.Append(string.Join(" AND ", conditionsFilter.Values));
            }
            return filtersWhere;
        }

        /// <summary>
        /// Builds the conditions that do not come from filters: the has_matfiles flag, a LIKE match
        /// of the search token on article or text search, and membership in the materials linked to
        /// any of the given competitor ids. All arguments are optional; with the defaults the list
        /// is empty. Each entry is wrapped in parentheses so it can be ANDed with the others.
        /// </summary>
        private List<string> GenerateNonFilterConditions(
            List<int> competitivesIds = null,
            bool requiresMatfiles = false,
            string token = null
            )
        {
            List<string> conditionsGeneral = new List<string>();
            if (requiresMatfiles)
            {
                conditionsGeneral.Add("(\"material\".\"has_matfiles\" = '1')");
            }
            if (!string.IsNullOrEmpty(token))
            {
                // The token is put into the LIKE patterns unchanged. Callers pass the output of
                // SoftSearchText, which is lowercased and has its single quotes doubled.
                conditionsGeneral.Add("((\"material\".\"material_article\" LIKE '%" + token + "%') OR (\"material\".\"material_text_search\" LIKE '%" + token + "%'))");
            }
            if (competitivesIds != null && competitivesIds.Count > 0)
            {
                // The ids are ints, so the join gives for example "4, 9" and the subquery filters
                // on "competitives_id IN (4, 9)". DISTINCT keeps each material id once.
                string competIdsCleaned = string.Join(", ", competitivesIds);
                string subQuery = "SELECT DISTINCT material_id FROM lnk_material_competitives WHERE competitives_id IN (" + competIdsCleaned + ")";
                conditionsGeneral.Add("(\"material\".\"material_id\" IN (" + subQuery + "))");
            }
            return conditionsGeneral;
        }

        /// <summary>
        /// Turns the request selection (filter id text to entry ids) into one OR condition per
        /// filter, keyed by the parsed numeric id. An id that does not parse is logged and skipped.
        /// A filter with a null or empty entry list adds nothing, and so does a filter whose
        /// BuildFilterCondition fails or yields an empty string. The result is never null, but it
        /// may be empty.
        /// </summary>
        private IDictionary<int, string> GenerateFiltersConditions(IDictionary<string, List<int>> filterSelection)
        {
            IDictionary<int, string> conditionsFilter = DictionaryFactory.CreateOrderedDictionary<int, string>();

            if (filterSelection != null && filterSelection.Count > 0)
            {
                foreach (KeyValuePair<string, List<int>> filter in filterSelection)
                {
                    string filter_id = filter.Key;
                    List<int> filterEntries = filter.Value;
                    int filterId;
                    // Trim lets " 3" parse as 3. The key stored below is the number, while the
                    // request dictionary keeps the raw text.
                    if (!int.TryParse(filter_id.Trim(), out filterId))
                    {
                        Logger.Debug("Warning: wrong value for filter_id: " + filter_id);
                    }
                    else if (filterEntries != null && filterEntries.Count > 0)
                    {
                        string condition;
                        if (BuildFilterCondition(filterId, filterEntries, false, out condition)
                            && !string.IsNullOrEmpty(condition))
                        {
                            // The extra parentheses keep the OR inside this filter from mixing
                            // with the AND between filters.
                            conditionsFilter.Add(filterId, "(" + condition + ")");
                        }
                    }
                }
            }

            return conditionsFilter;
        }

        /// <summary>
        /// Builds the SQL condition for the chosen entries of one filter. It returns false with an
        /// empty condition when the filter or its entry table is missing from the repository cache.
        /// For free-range filters with two or three entries it first tries a single BETWEEN.
        /// Otherwise it ORs one condition per entry. With coarse set, every entry becomes an IS NOT
        /// NULL test on its column. On the general path it returns true even when the joined
        /// condition is empty.
        /// </summary>
        private bool BuildFilterCondition(int filterId, List<int> feIdsList, bool coarse, out string outCondition)
        {
            IDictionary<int, string> outConditionsList = DictionaryFactory.CreateOrderedDictionary<int, string>();

            Record<int> filter;
            if (!_repo.filters.TryGetValue(filterId, out filter))
            {
                Logger.Debug("Warning: cannot find filter by id: " + filterId);
                outCondition = string.Empty;
                return false;
            }

            Result<int> filterEntries;
            if (!_repo.filtersEntry.TryGetValue(filterId, out filterEntries))
            {
                Logger.Debug("Warning: cannot find filter entries by filter_id: " + filterId);
                outCondition = string.Empty;
                return false;
            }

            int feCountToProc = feIdsList.Count;

            // Only on this range path does an unknown entry id make the whole call fail, logged as
            // an error. The general loop below just skips such ids.
            if (filter.getFieldBool(IS_FREE_RANGE) && (feCountToProc == 2 || feCountToProc == 3))
            {
                List<Record<int>> feRecList = new List<Record<int>>(feCountToProc);
                for (int i = 0; i < feCountToProc; i++)
                {
                    Record<int> frec;
                    if (!filterEntries.TryGetValue(feIdsList[i], out frec))
                    {
                        Logger.Error("Error: cannot find filter_entry by id: " + feIdsList[i]);
                        outCondition = string.Empty;
                        return false;
                    }
                    feRecList.Add(frec);
                }


                // An "endless" entry is looked for only when the filter's property_key is "size".
                // It is found first by value_key "size_endless", and failing that by
                // value_number_exact -1000.
                Record<int> recordEnd = null;
                {
                    if (SIZE.Equals(filter.getFieldString(PROPERTY_KEY)))
                    {
                        foreach (var record in feRecList)
                        {
                            if (SIZE_ENDLESS.Equals(record.getFieldString(VALUE_KEY)))
                            {
                                // Found special "Endless" entry recognized by VALUE_KEY
                                recordEnd = record;
                                break;
                            }
                        }
                        if (recordEnd == null)
                        {
                            foreach (var record in feRecList)
                            {
                                const int END_FAKE_TEXT = -1000;
                                if (END_FAKE_TEXT == record.getFieldInt(VALUE_NUMBER_EXACT))
                                {
                                    // Found special "Endless" entry recognized by value -1000
                                    recordEnd = record;
                                    break;
                                }
                            }
                        }
                    }
                }

                // && binds tighter than ||, so the range form applies when exactly two ordinary
                // entries remain: three selected with one endless entry, or two selected with
                // none. Three entries without an endless one, or two where one is endless, fall
                // through to the per-entry conditions.
                if (recordEnd != null && feCountToProc == 3 || recordEnd == null && feCountToProc == 2)
                {
                    if (recordEnd != null)
                    {
                        // The endless entry is taken out so that only the two bounds are left. It
                        // returns later as a separate equality.
                        feRecList.Remove(recordEnd);
                    }

                    if (feRecList.Count == 2)
                    {
                        Record<int>[] feRecArray = feRecList.ToArray();
                        // Both bounds must be EXACT entries on the same table and column;
                        // otherwise a warning is logged and the per-entry path is used.
                        if (feRecArray[0].getFieldString(EXPRESSION_TYPE).Equals(EXACT)
                            && feRecArray[1].getFieldString(EXPRESSION_TYPE).Equals(EXACT)
                            && feRecArray[0].getFieldString(TABLE_NAME).Equals(feRecArray[1].getFieldString(TABLE_NAME))
                            && feRecArray[0].getFieldString(COLUMN_NAME).Equals(feRecArray[1].getFieldString(COLUMN_NAME)))
                        {
                            string tableName = feRecArray[0].getFieldString(TABLE_NAME);
                            string columnName = feRecArray[0].getFieldString(COLUMN_NAME);
                            string columnRaw = "\"" + tableName + "\".\"" + columnName + "\"";
                            int? number1 = feRecArray[0].getFieldInt(VALUE_NUMBER_EXACT);
                            int? number2 = feRecArray[1].getFieldInt(VALUE_NUMBER_EXACT);
                            // If either bound has no number, the warnings are logged and control
                            // falls through to the per-entry conditions below instead of
                            // returning.
                            if (number1 == null)
                            {
                                Logger.Debug("Warning: value_number_exact must be set for " + feRecArray[0]);
                            }
                            if (number2 == null)
                            {
                                Logger.Debug("Warning: value_number_exact must be set for " + feRecArray[1]);
                            }
                            if (number1 != null && number2 != null)
                            {
                                // Selection order does not matter: entries with 50 and 10 give
                                // "col BETWEEN 10 AND 50", and an endless entry whose number is
                                // -1000 turns this into "(col BETWEEN 10 AND 50) OR (col =
                                // -1000)".
                                int from = Math.Min(number1.Value, number2.Value);
                                int to = Math.Max(number1.Value, number2.Value);
                                outCondition = string.Format("{0} BETWEEN {1} AND {2}", columnRaw, from, to);

                                if (recordEnd != null)
                                {
                                    int? numberEnd = recordEnd.getFieldInt(VALUE_NUMBER_EXACT);
                                    if (numberEnd != null)
                                    {
                                        outCondition = string.Format("({0}) OR ({1} = {2})", outCondition, columnRaw, numberEnd.Value);
                                    }
                                }
                                return true;
                            }
                        }
                        else
                        {
                            Logger.Debug("Warning: filter_entries From and To are not compatible: " + feRecArray[0] + "; " + feRecArray[1]);
                        }
                    }
                }
            }

            // General path: one condition per known entry, all joined with OR, keyed by entry id
            // in selection order. Unknown ids are logged and skipped.
            foreach (int filter_entry in feIdsList)
            {
                Record<int> fe;
                if (!filterEntries.TryGetValue(filter_entry, out fe))
                {
                    Logger.Debug("Warning: cannot find filter_entry by id: " + filter_entry);
                    continue;
                }
                string tableName = fe.getFieldString(TABLE_NAME);
                string columnName = fe.getFieldString(COLUMN_NAME);
                string exprType = fe.getFieldString(EXPRESSION_TYPE);
                string columnRaw = "\"" + tableName + "\".\"" + columnName + "\"";

                string condition = null;

                if (!coarse)
                {
                    switch (exprType)
                    {
                        // REFERENCE compares the column to value_reference and EXACT compares it
                        // to value_number_exact. RANGE uses BETWEEN only when both its min and max
                        // are set. STRING compares to value_text with single quotes doubled. Any
                        // other expression type yields no condition.
                        case REFERENCE:
                            condition = string.Format("({0} = {1})", columnRaw, fe.getFieldInt(VALUE_REFERENCE));
                            break;
                        case EXACT:
                            condition = string.Format("({0} = {1})", columnRaw, fe.getFieldInt(VALUE_NUMBER_EXACT));
                            break;
                        case RANGE:
                            int? fromValue = fe.getFieldInt(VALUE_NUMBER_RANGE_MIN);
                            int? toValue = fe.getFieldInt(VALUE_NUMBER_RANGE_MAX);
                            if (fromValue != null && toValue != null)
                            {
                                condition = string.Format("{0} BETWEEN {1} AND {2}", columnRaw, fromValue, toValue);
                            }
                            break;
                        case STRING:
                            string value = fe.getFieldString(VALUE_TEXT)?.Replace("'", "''");
                            condition = "(" + columnRaw + " = '" + value + "')";
                            break;
                    }
                }
                else
                {
                    // Coarse mode ignores the entry's value and only requires that the entry's
                    // column has a value.
                    condition = "(" + columnRaw + " IS NOT NULL)";
                }

                // Entries that produced no condition are left out. If none remain, the result is
                // an empty string while the method still returns true.
                if (condition != null)
                {
                    outConditionsList.Add(filter_entry, condition);
                }
            }
            outCondition = string.Join(" OR ", outConditionsList.Values);
            return true;
        }
        
        /// <summary>
        /// Loads one material by id together with its resistance options and material files,
        /// serializes it in full (shallow false), and adds the linked accessories serialized
        /// shallow under included.accessories. When nothing is found it returns an empty response
        /// whose data is unset. When several rows come back, only the first is used. swatch is
        /// restarted before each step and stopped in the finally block.
        /// </summary>
        private OneProductResponse FetchSingleMaterialDeep(CatalogDatabase conn, int singleMaterialId)
        {
            OneProductResponse oresult = new OneProductResponse();
            try
            {
                swatch.Restart();
                Result<int> rows = conn.GetMaterialById(singleMaterialId);
                Logger.Debug(string.Format("FetchMaterial: Single Deep Material Id={0}: Count={1} Elapsed: {2}", singleMaterialId, rows.Count, swatch.Elapsed));
                if (rows.Count == 0)
                {
                    Logger.Debug(string.Format("FetchMaterial: Material by Id={0} not found.", singleMaterialId));
                    return oresult;
                }
                if (rows.Count > 1)
                {
                    Logger.Debug(string.Format("FetchMaterial: Material by Id={0} More than one found.", singleMaterialId));
                }
                // rows.Count is above zero here, so FirstOrDefault yields a real pair; the null
                // check below covers a pair that holds a null record.
                Record<int> record = rows.FirstOrDefault().Value;

                if (record == null)
                {
                    return oresult;
                }

                swatch.Restart();
                Result<int> resistanceOptions = conn.GetMaterialResistanceByMaterialId(record.getId());
                Logger.Debug(string.Format("FetchMaterial: fetched resistanceOptions={0}; Elapsed {1}", resistanceOptions.Count, swatch.Elapsed));

                swatch.Restart();
                Result<int> matfiles = conn.GetMatfilesByMaterialId(record.getId());
                Logger.Debug(string.Format("FetchMaterial: fetched Matfiles={0}; Elapsed {1}", matfiles.Count, swatch.Elapsed));

                swatch.Restart();
                Product product = SerializeProduct(record, resistanceOptions, matfiles, false);
                Logger.Debug(string.Format("FetchMaterial: serialized into Object; Elapsed {0}", swatch.Elapsed));
                oresult.data = product;

                oresult.included = new IncludesProduct();
                oresult.included.accessories = new List<Product>();

                swatch.Restart();
                // Accessories are looked up by the requested id, while resistances and files above
                // use the id read from the record.
                Result<int> accessoriesRes = conn.GetLinkedAccessoriesShallow(singleMaterialId);
                Logger.Debug(string.Format("FetchMaterial: GetLinkedAccessories for material_id={0},  Count={1}, Elapsed: {2}", singleMaterialId, accessoriesRes.Count, swatch.Elapsed));
                foreach (KeyValuePair<int, Record<int>> accessory in accessoriesRes)
                {
                    oresult.included.accessories.Add(SerializeProduct(accessory.Value, null, null, true));
                }
                // swatch is not restarted before this log, so the elapsed time covers both the
                // accessory query and their serialization.
                Logger.Debug(string.Format("FetchMaterial: SerializeLinkedAccessories for material_id={0},  Count={1}, Elapsed: {2}", singleMaterialId, accessoriesRes.Count, swatch.Elapsed));
            }
            finally
            {
                swatch.Stop();
            }

            return oresult;
        }

        /// <summary>
        /// Builds one material query from the request. When there is a search token, no product id
        /// list and competitors are not ignored, it UNIONs a second SELECT of materials whose
        /// linked competitor matches the token under the same filters. It counts the whole result,
        /// optionally works out the filters still available, and then reads the requested page
        /// ordered by prio1, prio2 and id.
        /// </summary>
        private Products FetchMaterialsListShallow(CatalogDatabase conn, ProductRequest productsReq)
        {
            Logger.Debug(string.Format("FetchMaterial: request={0}", productsReq));
            swatch.Restart();
            // Null when q is empty or holds only the characters that SoftSearchText removes, which
            // switches off both the token condition and the competitor branch.
            string token_for_where = SoftSearchText(productsReq.q);
            // The request's Products list is passed as the competitor id list of
            // GenerateNonFilterConditions.
            List<int> productsMustBeIncluded = productsReq.Products;
            bool filterRequiresMatfiles = productsReq.matfiles == 1;
            IDictionary<string, List<int>> filterSelection = ConvertFilterSelection(productsReq.filters);

            IDictionary<int, string> filtersWork = GenerateFiltersConditions(filterSelection);

            /// general Where conditions from request
            List<string> conditionsGeneral = GenerateNonFilterConditions(productsMustBeIncluded, filterRequiresMatfiles, token_for_where);

            // Empty when no condition exists, so no WHERE keyword is written further down.
            string whereForMaterial = GenerateFiltersWhere(conditionsGeneral, filtersWork)?.ToString() ?? string.Empty;

            bool hasProductsWhereClause = (productsReq.Products?.Count > 0);

            StringBuilder swtxt = null;
            // Only wizard_app_type columns without the "__any" suffix. They are added to both
            // SELECTs so the two UNION parts have the same column list and SerializeProduct can
            // read them.
            List<string> wizardColumns = conn.GetTableFieldsNames("material",
                field => field.StartsWith("wizard_app_type") && !field.EndsWith("__any")
                );

            // The competitor branch gets the matfiles flag and the filter conditions but neither
            // the token condition on material nor the id list. Its own WHERE matches the token
            // against competitor article and text search instead.
            if (token_for_where != null && !hasProductsWhereClause && !productsReq.ignore_competitives)
            {
                swtxt = new StringBuilder(string.Empty, 1024);

                /// Starting with "SELECT" the general request is responsible for correct selection of material.* columns

                swtxt.Append(" SELECT \"material\".\"material_id\", \"material\".\"material_article\", \"material\".\"material_name\", \"material\".\"material_thumbnail\", \"material\".\"material_prio1\", \"material\".\"material_prio2\", \"material\".\"material_text_search\"");
                if (wizardColumns.Count > 0)
                {
                    swtxt.Append(", " + string.Join(", ", wizardColumns.Select(x => "\"material\".\"" + x + "\"")));
                }
                swtxt.Append(" FROM material ");

                swtxt.Append(" JOIN lnk_material_competitives lnk ON (material.material_id = lnk.material_id) ");
                swtxt.Append(" JOIN  competitives cmp ON (cmp.competitives_id = lnk.competitives_id) ");
                swtxt.Append(" WHERE (cmp.competitives_article LIKE '%" + token_for_where + "%' OR cmp.competitives_text_search LIKE '%" + token_for_where + "%') ");
                // The request's filters and material-files requirement hold for these materials too.
                string whereForCompetitives = GenerateFiltersWhere(GenerateNonFilterConditions(null, filterRequiresMatfiles), filtersWork)?.ToString();
                if (!string.IsNullOrEmpty(whereForCompetitives))
                {
                    swtxt.Append(" AND " + whereForCompetitives);
                }

                swtxt.Append(" GROUP BY material.material_id");  /// make sure it will be only one product material.
            }

            // Building general query
            StringBuilder swtxtMaterial = new StringBuilder(string.Empty, 8192);
            // The UNION is written only when the competitor branch was built. UNION also removes
            // rows that both parts return.
            bool need_union = swtxt != null && swtxt.Length > 0;
            swtxtMaterial.Append("SELECT ");
            swtxtMaterial.Append("\"material\".\"material_id\", \"material\".\"material_article\", \"material\".\"material_name\", \"material\".\"material_thumbnail\", \"material\".\"material_prio1\", \"material\".\"material_prio2\", \"material\".\"material_text_search\"");
            if (wizardColumns.Count > 0)
            {
                swtxtMaterial.Append(", " + string.Join(", ", wizardColumns.Select(x => "\"material\".\"" + x + "\"")));
            }
            swtxtMaterial.Append(" FROM \"material\" ");
            if (whereForMaterial.Length > 0)
            {
                swtxtMaterial.Append(" WHERE ");
                swtxtMaterial.Append(whereForMaterial);
            }
            if (need_union)
            {
                swtxtMaterial.Append(" UNION ");
                swtxtMaterial.Append(swtxt);
            }
            swatch.Stop();
            Logger.Debug(string.Format("FetchMaterial: Query Built in {0}", swatch.Elapsed));

            /// Get total count
            swatch.Restart();
            // The count runs on the full UNION query before ORDER BY and LIMIT are added, so total
            // covers every page.
            int totalCount = conn.GetCount(swtxtMaterial.ToString());
            Logger.Debug(string.Format("FetchMaterial: Materials Count fetched in {0} for {1}", swatch.Elapsed, swtxtMaterial));
            /// Carefully: total is not likely big enough to optimize!!
            Products result = new Products()
            {
                meta = { total = totalCount },
            };

            // Filter availability is computed when Include is null or contains "filters"; an
            // Include list without "filters" skips it.
            if (productsReq.Include?.Contains("filters") ?? true)
            {
                // Fetch 'filters left' - filters available after current selection was applied
                result.meta.filters = FindFiltersLeftAfterCurrentSetApplied(conn, filterSelection, conditionsGeneral, filtersWork);
            }

            /// Fetch required page(s):
            /// Calc OFFSET based on query params 
            int offsetValue = productsReq.per_page * (productsReq.page - 1);
            // When the offset reaches or passes the total, no page query runs and data stays as
            // Products created it.
            if (totalCount > offsetValue)
            {
                // Ordering is added after the UNION so it applies to the combined rows.
                // material_id as the last key makes the order between pages stable.
                swtxtMaterial.Append(" ORDER BY \"material_prio1\", \"material_prio2\", \"material_id\"");
                // The two-argument LIMIT form takes the offset first and the row count second, for
                // example " LIMIT 40, 20".
                swtxtMaterial.Append(string.Format(" LIMIT {0}, {1}", offsetValue, productsReq.per_page));
                string queryByMaterial = swtxtMaterial.ToString();
                swatch.Restart();
                // The table and id field names tell the data layer to key each returned record by
                // material_id.
                Result<int> materials = conn.GetTableDataItemsForSelect<int, object>(IntKeyExtractor.Instance, ObjectKeyExtractor.Instance,
                                                                                     "material", "material_id", queryByMaterial, null, true);
                Logger.Debug(string.Format("FetchMaterial: fetch from DB: {0}; Count={1}", swatch.Elapsed, materials.Count));

                swatch.Restart();
                ///  Transform what we found into response object
                foreach (KeyValuePair<int, Record<int>> kv in materials)
                {
                    Product p = SerializeProduct(kv.Value, null, null, true);
                    result.data.Add(p);
                }
                Logger.Debug(string.Format("FetchMaterial: Serialized in {0}; Count={1}", swatch.Elapsed, materials.Count));
            }
            swatch.Stop();

            return result;
        }

        /// <summary>
        /// Returns a new record with the same table, id and fields, except that a "size" field
        /// holding -1000 is replaced by the text "size". The record passed in is left unchanged.
        /// SerializeProduct reads only this copy.
        /// </summary>
        private Record<int> CopyMaterialRecord(Record<int> record)
        {
            IDictionary<string, object> reFilter = new Dictionary<string, object>();
            foreach (var key in record.Keys)
            {
                if (key == SIZE)
                {
                    int? value = record.getFieldInt(SIZE);
                    if (value.HasValue && value.Value == -1000)
                    {
                        // The replacement text cannot parse as an int, so a FLOAT property on this
                        // column ends in the translation lookup of
                        // ExtractPropertyValueFromMaterial instead of being divided by 1000.
                        reFilter[key] = SIZE;
                    }
                    else
                    {
                        reFilter[key] = record[key];
                    }
                }
                else
                {
                    reFilter[key] = record[key];
                }
            }
            return Record<int>.CreateInstance(record.TableName, record.IdFieldName, record.IdField, reFilter, null);
        }

        /// <summary>
        /// Keeps the request order and the raw id text; parsing and validation of the ids happen
        /// later in GenerateFiltersConditions. A null options list is stored as null, which
        /// GenerateFiltersConditions then skips.
        /// </summary>
        private IDictionary<string, List<int>> ConvertFilterSelection(List<FilterItem> filterSelection)
        {
            IDictionary<string, List<int>> filtersWork = DictionaryFactory.CreateOrderedDictionary<string, List<int>>();
            if (filterSelection != null && filterSelection.Count > 0)
            {
                foreach (var fs in filterSelection)
                {
                    string fidRaw = fs.id;
                    filtersWork.Add(fidRaw, (fs.options));
                }
            }
            return filtersWork;
        }

        /// <summary>
        /// Lists the entries of one filter that still match materials under the rest of the
        /// request, using the same general and filter conditions as the list fetch. The result has
        /// only meta.filters set, and it holds at most one item, for filterId.
        /// </summary>
        public Products FetchFilterOptions(int filterId, ProductRequest productsReq)
        {
            swatch2.Restart();
            requestsCount++;
            try
            {
                Logger.Debug(string.Format("FetchMaterial: FilterOptions START {0}; filterId={1}, productsReq={2}", requestsCount, filterId, productsReq));
                using (CatalogDatabase conn = _db.GetConnectedDatabase("FetchMaterial: FilterOptions"))
                {
                    string token_for_where = SoftSearchText(productsReq.q);
                    List<int> productsMustBeIncluded = productsReq.Products;
                    bool filterRequiresMatfiles = productsReq.matfiles == 1;
                    IDictionary<string, List<int>> filterSelection = ConvertFilterSelection(productsReq.filters);

                    IDictionary<int, string> filtersWork = GenerateFiltersConditions(filterSelection);

                    /// general Where conditions from request
                    List<string> conditionsGeneral = GenerateNonFilterConditions(productsMustBeIncluded, filterRequiresMatfiles, token_for_where);

                    List<FilterItem> options = FindFilterOptionsAvailableForSingleFilter(conn, filterId, filterSelection, conditionsGeneral, filtersWork);

                    /// Carefully: view is not likely big enough to optimize!!
                    Products result = new Products()
                    {
                        meta = { filters = options }
                    };
                    return result;
                }
            }
            finally
            {
                Logger.Debug(string.Format("FetchMaterial: FilterOptions END {0}; Total={1}", requestsCount, swatch2.Elapsed));
                swatch2.Stop();
            }
        }

        /// <summary>
        /// An id of zero or less returns null without opening a connection. Otherwise the deep
        /// fetch runs on a new connection that is disposed before the END line is logged.
        /// </summary>
        public OneProductResponse FetchMaterial(int id)
        {
            swatch2.Restart();
            requestsCount++;
            try
            {
                Logger.Debug(string.Format("FetchMaterial: START {0}; id={1}", requestsCount, id));
                if (id > 0)
                {
                    using (CatalogDatabase conn = _db.GetConnectedDatabase("FetchMaterial: SingleDeep"))
                    {
                        OneProductResponse result = FetchSingleMaterialDeep(conn, id);
                        Logger.Debug("FetchMaterial: " + result);
                        return result;
                    }
                }
                return null;
            }
            finally
            {
                Logger.Debug(string.Format("FetchMaterial: END {0}; Total={1}", requestsCount, swatch2.Elapsed));
                swatch2.Stop();
            }
        }

        /// <summary>
        /// Thin wrapper that adds request timing and a connection around FetchMaterialsListShallow.
        /// </summary>
        public Products FetchMaterialsList(ProductRequest productsReq)
        {
            swatch2.Restart();
            requestsCount++;
            try
            {
                Logger.Debug(string.Format("FetchMaterialsList: START {0}; productsReq={1}", requestsCount, productsReq));
                using (CatalogDatabase conn = _db.GetConnectedDatabase("FetchMaterial: ListShallow"))
                {
                    return FetchMaterialsListShallow(conn, productsReq);
                }
            }
            finally
            {
                Logger.Debug(string.Format("FetchMaterialsList: END {0}; Total={1}", requestsCount, swatch2.Elapsed));
                swatch2.Stop();
            }
        }

        /// <summary>
        /// If the target filter is already applied, its entries are probed by
        /// TestUsedFilterEntries, which drops that filter's own condition so sibling entries are
        /// counted against the other filters only. Otherwise every entry is probed under all
        /// current conditions. work is a copy, so the caller's conditionsFilter is not changed.
        /// </summary>
        private List<FilterItem> FindFilterOptionsAvailableForSingleFilter(
            CatalogDatabase conn,
            int targetFilterId,
            IDictionary<string, List<int>> filterSelection,
            List<string> conditionsGeneral,
            IDictionary<int, string> conditionsFilter
            )
        {
            swatch.Restart();
            int requestCounter = 0;
            Result<int> filters = _repo.filters;
            IDictionary<int, Result<int>> filtersEntry = _repo.filtersEntry;
            /// FilterID => count for filterEntries, available for current set
            IDictionary<int, int> counts = DictionaryFactory.CreateOrderedDictionary<int, int>();

            IDictionary<int, string> work;
            bool already_used;
            List<int> filterOwnIdList = new List<int>();
            if (conditionsFilter != null && conditionsFilter.Count > 0)
            {
                // Matches the numeric key produced by GenerateFiltersConditions; a selected filter
                // whose condition came out empty counts as unused.
                already_used = conditionsFilter.ContainsKey(targetFilterId);
                {
                    filterOwnIdList.AddRange(conditionsFilter.Keys);
                }
                work = DictionaryFactory.CreateOrderedDictionary<int, string>(conditionsFilter);
            }
            else
            {
                already_used = false;
                work = DictionaryFactory.CreateOrderedDictionary<int, string>();
            }

            List<int> unused = new List<int>(filters.Keys);
            foreach (var id in filterOwnIdList)
            {
                unused.Remove(id);
            }

            List<FilterItem> resultSelection = new List<FilterItem>();
            if (already_used)
            {
                TestUsedFilterEntries(conn, filterSelection, conditionsGeneral, targetFilterId, work, filtersEntry, ref requestCounter, counts, resultSelection);
            }
            else
            {
                // The base clause length is saved so that each probe can be cut back to exactly
                // these conditions.
                StringBuilder filtersWhereUnused = GenerateFiltersWhere(conditionsGeneral, work) ?? new StringBuilder();
                int markWhereUnusedLength = filtersWhereUnused.Length;
                TestUnusedFilterEntries(conn, filtersEntry, targetFilterId, filtersWhereUnused, ref requestCounter, counts, markWhereUnusedLength, resultSelection);
            }

            TimeSpan spent = swatch.Elapsed;
            Logger.Debug(string.Format("FetchMaterial: FilterFilters (options of {0}): made {1} requests, spent {2}, avg. {3}",
                targetFilterId, requestCounter, spent, Average(spent, requestCounter)));
            return resultSelection;
        }

        /// <summary>
        /// Builds the option list of a filter that is already applied. It starts with the selected
        /// entries, so they stay listed, then probes every other entry with the filter's own
        /// condition taken out of work. Example: filter 7 with entries 1, 2 and 3, where 1 is
        /// selected; 2 and 3 are counted, and if only 3 matches the result is FilterItem("7", [1,
        /// 3]). The condition is put back afterwards.
        /// </summary>
        private void TestUsedFilterEntries(
            CatalogDatabase conn,
            IDictionary<string, List<int>> filterSelection,
            List<string> conditionsGeneral,
            int fId,
            IDictionary<int, string> work,
            IDictionary<int, Result<int>> filtersEntry,
            ref int requestCounter,
            IDictionary<int, int> counts,
            List<FilterItem> resultSelection)
        {
            string fIdRaw = fId.ToString();
            List<int> og, options;
            if (filterSelection.TryGetValue(fIdRaw, out og))
            {
                // A copy, so adding matched entries does not change the request's own selection
                // list.
                options = new List<int>(og);
            }
            else
            {
                options = new List<int>();
            }

            string selectedExpression;
            // When the filter has no condition in work, selectedExpression stays null and nothing
            // is restored at the end.
            work.TryGetValue(fId, out selectedExpression);
            work.Remove(fId);

            StringBuilder filtersWhereUnused = GenerateFiltersWhere(conditionsGeneral, work) ?? new StringBuilder();
            int markWhereUnusedLength = filtersWhereUnused.Length;
            Result<int> filterEntriesList = filtersEntry[fId];
            foreach (var entry_id in filterEntriesList.Keys)
            {
                // Selected entries are already in options and are not probed again.
                if (og?.Contains(entry_id) == true)
                {
                    continue;
                }

                string filtersWhereAppendix;
                // Each entry is probed alone with coarse false, so the appendix is that entry's
                // own equality, range or text test.
                if (BuildFilterCondition(fId, new List<int> { entry_id }, false, out filtersWhereAppendix))
                {
                    if (filtersWhereUnused.Length > 0)
                    {
                        filtersWhereUnused.Append(" AND ");
                    }
                    filtersWhereUnused.Append(filtersWhereAppendix);
                    Logger.DebugIf(PERF_FILTER, string.Format("FetchMaterial: {0}={1}", fId, filtersWhereUnused));

                    StringBuilder swtxtMaterial = new StringBuilder();
                    swtxtMaterial.Append("SELECT 1");
                    swtxtMaterial.Append(" FROM \"material\" ");
                    swtxtMaterial.Append(" WHERE ");
                    swtxtMaterial.Append(filtersWhereUnused);

                    string queryByMaterial = swtxtMaterial.ToString();
                    int count = 0;
                    if (_iOsConnectionFix)
                    {
                        using (CatalogDatabase connection = _db.GetConnectedDatabase("FetchMaterial: FilterOptions"))
                        {
                            count = connection.GetCount(queryByMaterial);
                        }
                    }
                    else
                    {
                        count = conn.GetCount(queryByMaterial);
                    }


                    requestCounter++;
                    counts.Add(entry_id, count);
                    // Cuts the builder back to the base clause so the next entry is tested on the
                    // same conditions and not on the previous one.
                    filtersWhereUnused.Remove(markWhereUnusedLength, filtersWhereUnused.Length - markWhereUnusedLength);

                    if (count > 0)
                    {
                        options.Add(entry_id);
                    }
                }
            }

            if (!string.IsNullOrEmpty(selectedExpression))
            {
                // Re-adding puts the condition at the end of the ordered dictionary, so later
                // WHERE clauses built from work may list the filters in a different order.
                work.Add(fId, selectedExpression);
            }

            if (options.Count > 0)
            {
                resultSelection.Add(new FilterItem(fIdRaw, options));
            }
        }

        /// <summary>
        /// Probes every entry of one filter against the base clause that is already in
        /// filtersWhereUnused, and adds a FilterItem for the filter only when at least one entry
        /// has a matching material. The caller's builder is changed during each probe and cut back
        /// to markWhereUnusedLength afterwards, so the caller must pass the builder's length at the
        /// time of the call. That lets one builder be reused across several filters.
        /// </summary>
        private void TestUnusedFilterEntries(
            CatalogDatabase conn,
            IDictionary<int, Result<int>> filtersEntry,
            int fId,
            StringBuilder filtersWhereUnused,
            ref int requestCounter,
            IDictionary<int, int> counts,
            int markWhereUnusedLength,
            List<FilterItem> resultSelection
            )
        {
            List<int> options = new List<int>();
            Result<int> filterEntriesList = filtersEntry[fId];
            foreach (var _feKey in filterEntriesList.Keys)
            {
                string filtersWhereAppendix;
                if (BuildFilterCondition(fId, new List<int> { _feKey }, false, out filtersWhereAppendix))
                {
                    if (filtersWhereUnused.Length > 0)
                    {
                        filtersWhereUnused.Append(" AND ");
                    }
                    filtersWhereUnused.Append(filtersWhereAppendix);
                    Logger.DebugIf(PERF_FILTER, string.Format("FetchMaterial: {0}={1}", fId, filtersWhereUnused));

                    StringBuilder swtxtMaterial = new StringBuilder();
                    swtxtMaterial.Append("SELECT 1");
                    swtxtMaterial.Append(" FROM \"material\" ");
                    swtxtMaterial.Append(" WHERE ");
                    swtxtMaterial.Append(filtersWhereUnused);

                    string queryByMaterial = swtxtMaterial.ToString();
                    int count = 0;
                    if (_iOsConnectionFix)
                    {
                        using (CatalogDatabase connection = _db.GetConnectedDatabase("FetchMaterial: FilterOptions"))
                        {
                            count = connection.GetCount(queryByMaterial);
                        }
                    }
                    else
                    {
                        count = conn.GetCount(queryByMaterial);
                    }
                    requestCounter++;
                    counts.Add(_feKey, count);
                    // Restores the caller's base clause; without this the next entry would be
                    // ANDed with the previous one and the caller's builder would stay changed.
                    filtersWhereUnused.Remove(markWhereUnusedLength, filtersWhereUnused.Length - markWhereUnusedLength);

                    if (count > 0)
                    {
                        options.Add(_feKey);
                    }
                }
            }

            if (options.Count > 0)
            {
                resultSelection.Add(new FilterItem(fId.ToString(), options));
            }
        }

        /// <summary>
        /// Decides which filters, not which entries, can still narrow the current result. Applied
        /// filters come first, sorted by id, with their selected entries whatever the data holds.
        /// Every other filter is tested with one exists query on a column of material, and it is
        /// listed with an empty entry list when some material matches.
        /// </summary>
        private List<FilterItem> FindFiltersLeftAfterCurrentSetApplied(
            CatalogDatabase conn,
            IDictionary<string, List<int>> filterSelection,
            List<string> conditionsGeneral,
            IDictionary<int, string> conditionsFilter)
        {
            swatch.Restart();
            int requestCounter = 0;
            Result<int> filters = _repo.filters;
            IDictionary<int, string> work;
            List<int> filterOwnIdList = new List<int>();
            if (conditionsFilter != null && conditionsFilter.Count > 0)
            {
                filterOwnIdList.AddRange(conditionsFilter.Keys);
                work = DictionaryFactory.CreateOrderedDictionary<int, string>(conditionsFilter);
                filterOwnIdList.Sort();
            }
            else
            {
                work = DictionaryFactory.CreateOrderedDictionary<int, string>();
            }

            List<int> unused = new List<int>(filters.Keys);
            foreach (var id in filterOwnIdList)
            {
                unused.Remove(id);
            }

            /// Selected filters should be presented as selected no matter what.
            List<FilterItem> resultSelection = new List<FilterItem>();
            foreach (int fId in filterOwnIdList)
            {
                string fIdRaw = fId.ToString();
                List<int> selectedEntryIds;
                // The lookup uses the number's text, so a selection key written as " 3" is not
                // found here and the filter is shown with an empty list.
                resultSelection.Add(new FilterItem(fIdRaw, !filterSelection.TryGetValue(fIdRaw, out selectedEntryIds) ? new List<int>() : selectedEntryIds));
            }

            StringBuilder filtersWhere = GenerateFiltersWhere(conditionsGeneral, work) ?? new StringBuilder();
            int markWhereUnusedLength = filtersWhere.Length;
            foreach (int fId in unused)
            {
                // Because the builder is cut back after each probe, this is true exactly when the
                // base clause is not empty.
                bool already_used = filtersWhere.Length > 0;
                string filtersWhereAppendix = null;

                Record<int> filterRecord;
                if (!_repo.filters.TryGetValue(fId, out filterRecord))
                {
                    Logger.Debug("Warning: cannot find filter by id: " + fId);
                    continue;
                }

                // A null render mode counts as MANY_VALUES. Such filters test the
                // "<property_key>__any" column for 1; other modes test the property_key column for
                // a value.
                string mode = (filterRecord.getFieldString("property_render_mode") ?? "MANY_VALUES");
                string tableName = "material";
                bool manyValues = string.Equals(mode, "MANY_VALUES");
                string column_name = filterRecord.getFieldString(PROPERTY_KEY) + (manyValues ? "__any" : string.Empty);
                string columnRaw = "\"" + tableName + "\".\"" + column_name + "\"";
                filtersWhereAppendix = manyValues ? ("(" + columnRaw + " = 1)") : ("(" + columnRaw + " IS NOT NULL)");

                if (!string.IsNullOrEmpty(filtersWhereAppendix))
                {
                    if (already_used)
                    {
                        // Example: base "(A)" and a MANY_VALUES property p give "(A) AND
                        // ((\"material\".\"p__any\" = 1))".
                        filtersWhere.Append(" AND (");
                        filtersWhere.Append(filtersWhereAppendix);
                        filtersWhere.Append(")");
                    }
                    else
                    {
                        filtersWhere.Append(filtersWhereAppendix);
                    }
                    Logger.DebugIf(PERF_FILTER, string.Format("FetchMaterial: Filter {0}={1}", fId, filtersWhere));

                    StringBuilder swtxtMaterial = new StringBuilder();
                    swtxtMaterial.Append("SELECT 1");
                    swtxtMaterial.Append(" FROM \"material\" ");
                    swtxtMaterial.Append(" WHERE ");
                    swtxtMaterial.Append(filtersWhere);

                    string queryByMaterial = swtxtMaterial.ToString();
                    bool exists = false;
                    if (_iOsConnectionFix)
                    {
                        using (CatalogDatabase connection = _db.GetConnectedDatabase("FetchMaterial: SingleDeep"))
                        {
                            exists = connection.GetExists(queryByMaterial);
                        }
                    }
                    else
                    {
                        exists = conn.GetExists(queryByMaterial);
                    }
                    requestCounter++;

                    // Restores the base clause before the next filter is tested.
                    filtersWhere.Remove(markWhereUnusedLength, filtersWhere.Length - markWhereUnusedLength);

                    if (exists)
                    {
                        resultSelection.Add(new FilterItem(fId.ToString(), new List<int>()));
                    }
                }
            }

            TimeSpan spent = swatch.Elapsed;
            Logger.Debug(string.Format("FetchMaterial: FilterFilters (only Filters): made {0} requests, spent {1}, avg. {2}",
                requestCounter, spent, Average(spent, requestCounter)));
            return resultSelection;
        }

        /// <summary>
        /// Full version of the availability check. It probes every entry of every unapplied filter
        /// under all current conditions, then every applied filter through TestUsedFilterEntries.
        /// Unapplied filters share one builder because each TestUnusedFilterEntries call restores
        /// it to the saved length. Applied filters add their items after the unapplied ones.
        /// </summary>
        private List<FilterItem> FindFilterOptionsLeftAfterCurrentSetApplied(
            CatalogDatabase conn,
            IDictionary<string, List<int>> filterSelection,
            List<string> conditionsGeneral,
            IDictionary<int, string> conditionsFilter)
        {
            swatch.Restart();
            int requestCounter = 0;
            Result<int> filters = _repo.filters;
            IDictionary<int, Result<int>> filtersEntry = _repo.filtersEntry;
            /// FilterID => count for filterEntries, available for current set
            IDictionary<int, int> counts = DictionaryFactory.CreateOrderedDictionary<int, int>();

            IDictionary<int, string> work;
            List<int> filterOwnIdList = new List<int>();
            if (conditionsFilter != null && conditionsFilter.Count > 0)
            {
                filterOwnIdList.AddRange(conditionsFilter.Keys);
                work = DictionaryFactory.CreateOrderedDictionary<int, string>(conditionsFilter);
            }
            else
            {
                work = DictionaryFactory.CreateOrderedDictionary<int, string>();
            }

            List<int> unused = new List<int>(filters.Keys);
            foreach (var id in filterOwnIdList)
            {
                unused.Remove(id);
            }

            List<FilterItem> resultSelection = new List<FilterItem>();
            StringBuilder filtersWhereUnused = GenerateFiltersWhere(conditionsGeneral, work) ?? new StringBuilder();
            int markWhereUnusedLength = filtersWhereUnused.Length;
            foreach (int fId in unused)
            {
                TestUnusedFilterEntries(conn, filtersEntry, fId, filtersWhereUnused, ref requestCounter, counts, markWhereUnusedLength, resultSelection);
            }
            foreach (int fId in filterOwnIdList)
            {
                TestUsedFilterEntries(conn, filterSelection, conditionsGeneral, fId, work, filtersEntry, ref requestCounter, counts, resultSelection);
            }

            TimeSpan spent = swatch.Elapsed;
            Logger.Debug(string.Format("FetchMaterial: FilterFilters (full): made {0} requests, spent {1}, avg. {2}",
                requestCounter, spent, Average(spent, requestCounter)));
            return resultSelection;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null or empty article and IndexOutOfRangeException
        /// when nothing matches. The first match is serialized shallow with its material files but
        /// without resistances.
        /// </summary>
        public Product GetProductByArticle(string lannorelNumber)
        {
            if (string.IsNullOrEmpty(lannorelNumber))
            {
                throw new ArgumentNullException("lannorelNumber IsNullOrEmpty");
            }

            using (CatalogDatabase conn = _db.GetConnectedDatabase("GetProductByArticle"))
            {
                Result<int> materialResults = conn.GetMaterialByArticle(lannorelNumber);
                if (!(materialResults.Count > 0))
                {
                    throw new IndexOutOfRangeException("Could not find material for Article " + lannorelNumber);
                }
                Record<int> materialRecord;
                materialRecord = materialResults.ElementAt(0).Value;
                /// now trying to get matfiles for that material
                Result<int> matfiles = conn.GetMatfilesByMaterialId(materialRecord.getId());
                /// At last - lets serialize it
                return SerializeProduct(materialRecord, null, matfiles, true);
            }
        }

        /// <summary>
        /// Uses the caller's connection and does not dispose it. The wizard column list is read
        /// from the table when not supplied, so callers looping over many articles can pass it
        /// once. It returns the value keys of the first material whose article equals the argument,
        /// only for columns with a non-empty value key. The list is empty when there are no wizard
        /// columns or no match.
        /// </summary>
        public List<string> GetWizardAppTypesByArticle(string lannorelNumber, CatalogDatabase conn, List<string> wizardColumns = null)
        {
           
            if (wizardColumns == null)
            {
                wizardColumns = conn.GetTableFieldsNames("material", field => field.StartsWith("wizard_app_type") && !field.EndsWith("__any"));
            }

            // The article goes in as the $article query parameter; a null article is sent as an
            // empty string.
            Dictionary<string, object> queryParams = new Dictionary<string, object>
            {
                { "$article", lannorelNumber ?? string.Empty },
            };

            if (wizardColumns.Count == 0)
            {
                return new List<string>();
            }

            StringBuilder sb = new StringBuilder(string.Empty, 1024);
            sb.Append("SELECT ");
            sb.Append(string.Join(", ", wizardColumns.Select(x => "\"material\".\"" + x + "\"")));
            sb.Append(" FROM material");
            sb.Append(" WHERE \"material\".\"material_article\"=$article");
            string query = sb.ToString();
            Result<int> materials = conn.GetTableDataItemsForSelect<int, int>(IntKeyExtractor.Instance, IntKeyExtractor.Instance,
                                                                                         string.Empty, string.Empty, query, queryParams);

            // FirstOrDefault on an empty result gives a default pair whose Value is null, and the
            // nullable wrapper is still non-null. The check on kvp.Value.Value is what detects
            // that no material matched.
            KeyValuePair<int, Record<int>>? kvp = materials.FirstOrDefault();
            List<string> wizardAppTypes = new List<string>();
            if (kvp != null && kvp.Value.Value != null)
            {
                var materialRecord = kvp.Value.Value;
                foreach (var key in materialRecord.Keys)
                {
                    
                    string valueKey = _repo.GetValueKeyForId<int>(materialRecord, key);
                    if (!string.IsNullOrEmpty(valueKey))
                        wizardAppTypes.Add(valueKey);
                }
            }
            return wizardAppTypes;
        }
        /// <summary>
        /// Only zero is rejected, with ArgumentNullException; other ids, negative ones included, go
        /// to the query. When nothing matches it throws IndexOutOfRangeException. Otherwise it
        /// serializes like GetProductByArticle.
        /// </summary>
        public Product GetProductById(int productId)
        {
            if (productId == 0)
            {
                throw new ArgumentNullException("productId==0");
            }

            using (CatalogDatabase conn = _db.GetConnectedDatabase("GetProductById"))
            {
                Result<int> materialResults = conn.GetMaterialById(productId);
                if (!(materialResults.Count > 0))
                {
                    throw new IndexOutOfRangeException("Could not find material for Id " + productId);
                }
                Record<int> materialRecord;
                materialRecord = materialResults.ElementAt(0).Value;
                /// now trying to get matfiles for that material
                Result<int> matfiles = conn.GetMatfilesByMaterialId(materialRecord.getId());
                /// At last - lets serialize it
                return SerializeProduct(materialRecord, null, matfiles, true);
            }
        }

        /// <summary>
        /// Builds a Product from a copy of the record. Name, description, article, info link and
        /// image are always filled. With shallow false, resistances and info entries come from the
        /// repository's property definitions. Material files are added whenever matfiles is given.
        /// Wizard application types always come from the record's own columns.
        /// </summary>
        private Product SerializeProduct(
            Record<int> _material,
            Result<int> resistanceOptions,
            Result<int> matfiles,
            bool shallow)
        {
            Product product = new Product();
            product.info = new List<Info>();

            product.resistances = new List<ProductResistance>();
            product.material_files = new List<MaterialFile>();

            Record<int> material = CopyMaterialRecord(_material);

            int material_id = material.getId();
            product.group = string.Empty;
            product.id = material_id;

            // All shallow columns:
            product.name = material.getFieldString("material_name");
            product.description = _repo.GetTranslationForId<int>(material, "material_description__t9n");
            string _material_article = material.getFieldString("material_article");
            product.lannorel_number = _material_article;
            // The info link is a fixed product page prefix followed by the raw article text.
            product.info_url = "http://www.renbeto.com/product/" + _material_article;
            string thumbnail = material.getFieldString("material_thumbnail");
            if (string.IsNullOrEmpty(thumbnail))
            {
                product.image_url = string.Empty;
            }
            else
            {
                string text = Path.Combine(_productImagesPath, thumbnail);
                if (File.Exists(text))
                {
                    product.image_url = "file://" + text;
                }
                else
                {
                    product.image_url = string.Empty;
                    Logger.Debug("Product Image file not found: " + thumbnail + " for " + _material_article);
                }
            }

            #region Resistance
            if (!shallow)
            {
                // Maps each property name to the index of its first column. A column such as
                // "p__2" counts under "p", while "__t9n" and "__any" columns keep their full name.
                // Example: columns size, ink__1, ink__2 give ink the index of ink__1. The loops
                // below walk forward from that index, so a property's columns must be adjacent in
                // the record.
                Dictionary<string, int> materialColumnsFirstMap = new Dictionary<string, int>();

                for (int i = 0; i < material.Count; i++)
                {
                    var kv = material.ElementAt(i);
                    string key = kv.Key;
                    string mapKey = key;
                    if (!key.EndsWith("__t9n") && !key.EndsWith("__any") && key.Contains("__"))
                    {
                        string[] tokens = key.Split(new string[] { "__" }, StringSplitOptions.None);
                        mapKey = tokens[0];
                    }

                    if (!materialColumnsFirstMap.ContainsKey(mapKey))
                    {
                        materialColumnsFirstMap.Add(mapKey, i);
                    }
                }

                // Each repository property is used when it is visible, is not LINK_TABLE and has
                // at least one column in this record.
                foreach (KeyValuePair<string, Record<string>> kv in _repo.property)
                {
                    string propName = kv.Key;
                    Record<string> pr = kv.Value;

                    /// Get info about property to
                    /// * determine if it is visible at all;
                    string propertyRenderMode = pr.getFieldString("property_render_mode");
                    bool visible = pr.getFieldBool("property_visible");
                    string propName_Text = _repo.GetTranslationForId<string>(pr, "property_name__t9n");
                    if (visible && propertyRenderMode != "LINK_TABLE" && materialColumnsFirstMap.TryGetValue(propName, out int startColumn))
                    {
                        string type = pr.getFieldString("property_type");
                        if (type == "L_RESISTANCE")
                        {
                            ProductResistance resist = new ProductResistance { key = propName, name = propName_Text, options = new List<ProductResistanceLevel>() };
                            product.resistances.Add(resist);

                            string columnName = null;
                            // Walks the consecutive columns that start with the property name and
                            // stops at the first column that does not.
                            for (int i = startColumn;
                                i < material.Count && (columnName = material.ElementAt(i).Key) != null && columnName.StartsWith(propName);
                                i++)
                            {
                                {
                                    int? resistanceId = material.getFieldInt(columnName);
                                    // A level is added only when the column holds an int and the
                                    // resistance cache has a record for that column name.
                                    if (resistanceId != null && _repo.resistanceCache.TryGetValue(columnName, out Record<int> rec))
                                    {
                                        resist.options.Add(new ProductResistanceLevel
                                        {
                                            id = resistanceId ?? -1,
                                            name = _repo.GetTranslationForId<int>(rec, "resistance_level_name__t9n"),
                                            key = _repo.GetValueKeyForId<int>(rec, "resistance_level_name__t9n"),
                                            options = new List<ProductResistanceLevelSystemsInks>()
                                        });

                                        // Resistance options are given only by the deep single
                                        // fetch. The ink and printer names whose resistance_id
                                        // matches this level are collected, with duplicates
                                        // removed and sorted by the SortedSet.
                                        if (resistanceOptions != null && resistanceOptions.Count > 0)
                                        {
                                            /// get compatible inks and printing systems
                                            SortedSet<string> inksAvailableForLevel = new SortedSet<string>();
                                            SortedSet<string> systemsAvailableForLevel = new SortedSet<string>();
                                            foreach (var resOpt in resistanceOptions)
                                            {
                                                if (resistanceId == resOpt.Value.getFieldInt("resistance_id"))
                                                {
                                                    inksAvailableForLevel.Add(_repo.GetTranslationForId<int>(resOpt.Value, "ink_name__t9n"));
                                                    systemsAvailableForLevel.Add(_repo.GetTranslationForId<int>(resOpt.Value, "printer_name__t9n"));
                                                }
                                            }
                                            ProductResistanceLevelSystemsInks ln = new ProductResistanceLevelSystemsInks()
                                            {
                                                inks = new List<string>(inksAvailableForLevel),
                                                systems = new List<string>(systemsAvailableForLevel),
                                            };
                                            // Attaches the names to the level just added above.
                                            resist.options[resist.options.Count - 1].options.Add(ln);
                                        }
                                    }
                                }
                            }
                            // A resistance property without any level is removed again, so no
                            // empty group is returned.
                            if (resist.options.Count == 0)
                            {
                                product.resistances.Remove(resist);
                            }
                        }
                        else
                        {
                            List<object> alist = new List<object>();
                            switch (propertyRenderMode)
                            {
                                case "LINK_TABLE":
                                    Logger.Debug("LINK_TABLE properties are not supported: " + propName);
                                    break;

                                case "SINGLE_VALUE":
                                case "MANY_VALUES":
                                    {
                                        string columnName = null;
                                        // Reads the property's columns in order, skipping nothing
                                        // and stopping at the first column that either does not
                                        // start with the name or ends in "__any". The ++ inside
                                        // the condition moves past each column read.
                                        while (startColumn < material.Count
                                                && (columnName = material.ElementAt(startColumn++).Key) != null
                                                && columnName.StartsWith(propName)
                                                && !columnName.EndsWith("__any")) ///  but not the "__any" columns
                                        {
                                            string _value = ExtractPropertyValueFromMaterial(material, type, columnName);
                                            // Empty or null values are skipped, and an info entry
                                            // is added only when at least one value remains.
                                            if (!string.IsNullOrEmpty(_value))
                                            {
                                                alist.Add(_value);
                                            }
                                        }
                                    }
                                    break;
                            }
                            if (alist.Count > 0)
                            {
                                product.info.Add(new Info { name = propName_Text, value = alist });
                            }
                        }
                    }
                }
            }
            #endregion

            #region Matfiles
            if (matfiles != null && matfiles.Count > 0)
            {
                foreach (KeyValuePair<int, Record<int>> kv1 in matfiles)
                {
                    Record<int> matfile = kv1.Value;
                    string relationString = matfile.getFieldString("matfile_relation_string");

                    MaterialFile mf = new MaterialFile
                    {
                        display_name = matfile.getFieldString("matfile_layout_name"),
                        /// matfile_filename
                        file_name = matfile.getFieldString("matfile_filename"),
                        /// * article: matfile_article
                        article = matfile.getFieldString("matfile_article"),
                    };
                    if (_matfilePlatformManager != null)
                    {
                        /// by matfile_relation_string:
                        string deviceCode = ExtractDeviceCodeFromRelationString(relationString);

                        /// If IMatfilePlatformAccessManager is in place, we should
                        /// get exact values for: 
                        /// * device_name
                        /// and 
                        /// if this particular device is not supported by the instance
                        ///  skip that record; otherwise,
                        if (_matfilePlatformManager.IsSupportedPrintingDevice(deviceCode))
                        {
                            string deviceName = _matfilePlatformManager.GetPrintingDeviceNameByCode(deviceCode);
                            /// * device_name: PrintingSystem::getDisplayName;
                            mf.device_name = deviceName;
                            product.material_files.Add(mf);
                        }
                    }
                    else // If IMatfilePlatformAccessManager is NOT in place, we should not filter results.
                    {
                        product.material_files.Add(mf);
                    }
                }
            }
            #endregion

            #region WizardAppTypes

            // Every wizard_app_type column except "__any" that has a non-empty value key
            // contributes that key; the key is looked up once in the filter and again in the
            // projection.
            List<string> wizardAppTypes = material.Keys
                .Where(key =>
                        key.StartsWith("wizard_app_type") &&
                        !key.EndsWith("__any") &&
                        !string.IsNullOrEmpty(_repo.GetValueKeyForId<int>(material, key)))
                .Select(key => _repo.GetValueKeyForId<int>(material, key)).ToList();
            if (wizardAppTypes.Count > 0)
            {
                product.wizard_application_types.AddRange(wizardAppTypes);
            }
            #endregion

            return product;
        }

        /// <summary>
        /// Formats one column value by property type. INTEGER uses integer division by 1000, so
        /// 12500 becomes "12" and then "12 [mm]" for size. FLOAT divides by 1000 as a double when
        /// the stored text parses as an int, so 12500 becomes "12.5" in the current culture's
        /// format; text that does not parse goes through the translation lookup. L_STRING is always
        /// translated. Other types are logged and give null.
        /// </summary>
        private string ExtractPropertyValueFromMaterial(Record<int> material, string propType, string key)
        {
            string _value = null;
            switch (propType)
            {
                case "INTEGER":
                    {
                        int? integer = material.getFieldInt(key);
                        if (integer == null)
                        {
                            return null;
                        }
                        _value = AddDimension(key, (integer.Value / 1000).ToString());
                    }
                    break;

                case "FLOAT":
                    if (material[key] != null)
                    {
                        string vx = material[key].ToString();
                        if (!int.TryParse(vx, out int v))
                        {
                            _value = _repo.GetTranslationForId<int>(material, key);
                        }
                        else
                        {
                            double v1 = v / 1000d;
                            _value = AddDimension(key, v1.ToString());
                        }
                    }
                    break;

                case "L_STRING":
                    _value = _repo.GetTranslationForId<int>(material, key);
                    break;

                default:
                    Logger.Debug("PropertyType is not supported: " + propType);
                    break;
            }
            return _value;
        }

        /// <summary>
        /// Example: "A1,D20,D7" gives "D7". It returns null when no part starts with "D".
        /// </summary>
        private string ExtractDeviceCodeFromRelationString(string relationString)
        {
            string[] tokens = relationString.Split(new[] { ',' });
            if (tokens.Length > 0)
            {
                for (int i = tokens.Length - 1; i >= 0; i--)
                {
                    if (tokens[i].StartsWith("D"))
                    {
                        return tokens[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds " [mm]" to the size, width, height and diameter keys and " [°C]" to the temperature
        /// keys; any other key comes back unchanged.
        /// </summary>
        private string AddDimension(string propertyName, string value)
        {
            switch (propertyName)
            {
                case "signature_width":
                case "signature_height":
                case SIZE:
                case "diameter_min":
                case "diameter_max":
                    return value + " [mm]";
                case "temperature_min":
                case "temperature_max":
                    return value + " [°C]";
                default:
                    return value;
            }
        }

        /// <summary>
        /// Lists competitor products for the manufacturer found through a filter entry. int.Parse
        /// throws when the id text is not a number. The entry's value_reference is passed as the
        /// $mfg_id parameter. The result stays empty with total 0 when the entry is unknown, has no
        /// reference or matches nothing. Otherwise it holds one page ordered by competitor text
        /// search, with each item's wizard types read from the material that has the same article.
        /// </summary>
        public Products GetCompetitorProducts(
            string competMfgFilterEntryId,
            ProductRequest request)
        {
            swatch2.Restart();
            requestsCount++;

            try
            {
                Logger.Debug(string.Format("FetchMaterial: GetCategories START {0}; mfgId={1}, postData={2}", requestsCount, competMfgFilterEntryId, request));

                Products result = new Products()
                {
                    data = new List<Product>(),
                    meta = { filters = new List<FilterItem>(), total = 0},
                };

                // Build Where clause
                string query = request.q;
                int page = request.page;
                int per_page = request.per_page;
                bool filterRequiresMatfiles = (request.matfiles == 1);
                IDictionary<string, List<int>> filterSelection = ConvertFilterSelection(request.filters);

                IDictionary<int, string> filtersWork = GenerateFiltersConditions(filterSelection);

                /// general Where conditions from request
                List<string> conditionsGeneral = GenerateNonFilterConditions(
                    null,
                    filterRequiresMatfiles,
                    null);

                // Includes the matfiles flag, so matfiles=1 alone already switches to the joined
                // query below.
                string filterWhere = GenerateFiltersWhere(conditionsGeneral, filtersWork)?.ToString() ?? string.Empty;


                if (_repo.filterEntriesAll.TryGetValue(int.Parse(competMfgFilterEntryId), out Record<int> rec))
                {
                    int? mfg_name__t9n = rec.getFieldInt(VALUE_REFERENCE);
                    if (mfg_name__t9n != null)
                    {
                        string token_for_where = SoftSearchText(query);
                        int offsetValue = per_page * (page - 1);

                        Dictionary<string, object> separateParams = new Dictionary<string, object>
                        {
                            { "$mfg_id", mfg_name__t9n},
                        };

                        // where
                        /// simplify if possible
                        string swtxtCompetitorsWhere;
                        // With no material conditions the competitives table is queried directly.
                        // Otherwise it is joined through the link table to material so the
                        // conditions apply, and GROUP BY keeps each competitor once.
                        if (string.IsNullOrEmpty(filterWhere))
                        {
                            swtxtCompetitorsWhere = "SELECT * FROM competitives cc WHERE cc.competitives_manufacturer__t9n = $mfg_id ";

                            if (!string.IsNullOrEmpty(token_for_where))
                            {
                                swtxtCompetitorsWhere += " AND (cc.competitives_text_search LIKE '%" + token_for_where + "%' OR cc.competitives_article LIKE '%" + token_for_where + "%')";
                            }
                        }
                        else
                        {
                            Logger.Debug("filterWhere = " + filterWhere);

                            swtxtCompetitorsWhere = "SELECT cc.* FROM material INNER JOIN lnk_material_competitives lmc ON (material.material_id = lmc.material_id) INNER JOIN competitives cc ON (lmc.competitives_id = cc.competitives_id) WHERE cc.competitives_manufacturer__t9n = $mfg_id ";
                            if (!string.IsNullOrEmpty(token_for_where))
                            {
                                swtxtCompetitorsWhere += " AND (cc.competitives_text_search LIKE '%" + token_for_where + "%' OR cc.competitives_article LIKE '%" + token_for_where + "%')";
                            }
                            swtxtCompetitorsWhere += " AND (" + filterWhere + ")";
                            swtxtCompetitorsWhere += " GROUP BY cc.competitives_id";
                        }

                        using (CatalogDatabase conn = _db.GetConnectedDatabase("GetCategories"))
                        {
                            // The count uses the same query and parameter, so the total matches
                            // the rows that the paging reads.
                            int countCompetitorsTotal = conn.GetCount(swtxtCompetitorsWhere, separateParams);
                            if (countCompetitorsTotal > 0)
                            {
                                result.meta.total = countCompetitorsTotal;
                                // order by, limit
                                string sql0 = swtxtCompetitorsWhere +
                                    " ORDER BY cc.competitives_text_search " +
                                    string.Format(" LIMIT {0}, {1}", offsetValue, per_page);

                                {
                                    Result<int> competitors = conn.GetTableDataItemsForSelect<int, object>(IntKeyExtractor.Instance, ObjectKeyExtractor.Instance,
                                                                                            "competitives", "competitives_id", sql0, separateParams);
                                    // The wizard column list is read once and reused for every
                                    // competitor in the loop below.
                                    List<string> wizardColumns = conn.GetTableFieldsNames("material",
                                        field => field.StartsWith("wizard_app_type") && !field.EndsWith("__any"));
                                    foreach (KeyValuePair<int, Record<int>> kv1 in competitors)
                                    {
                                        string article = kv1.Value.getFieldString("competitives_article");
                                        // Each call runs one query on this connection, matching
                                        // the competitor article against material_article.
                                        List<string> wizardAppTypes = GetWizardAppTypesByArticle(article, conn, wizardColumns);
                                        result.data.Add(new Product()
                                        {
                                            id = kv1.Key,
                                            lannorel_number = article,
                                            name = kv1.Value.getFieldString("competitives_name"),
                                            wizard_application_types = wizardAppTypes
                                        });
                                    }
                                }
                            }
                        }
                    }
                }

                return result;
            }
            finally
            {
                Logger.Debug(string.Format("FetchMaterial: GetCategories END {0}; Total={1}", requestsCount, swatch2.Elapsed));
                swatch2.Stop();
            }
        }

        /// <summary>
        /// Returns zero when no request was made, which avoids dividing by zero. Example: 300 ms
        /// over 4 requests gives 75 ms.
        /// </summary>
        private static TimeSpan Average(TimeSpan elapsed, int requestCounter)
        {
            return requestCounter == 0 ? TimeSpan.Zero : TimeSpan.FromTicks(elapsed.Ticks / requestCounter);
        }

        /// <summary>
        /// Cleans search text for use in LIKE patterns. It trims, removes whitespace runs, commas,
        /// hyphens and parentheses, lowercases, and doubles single quotes. Example: " AB-12 (x) "
        /// becomes "ab12x". It returns null for null or blank input and when nothing is left after
        /// cleaning.
        /// </summary>
        private static string SoftSearchText(string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                text = text.Trim();
                string cleanerExp = "(\\s+)?(,)?(-)?(\\()?(\\))?";
                Regex pc = new Regex(cleanerExp);
                string textClean = pc.Replace(text, string.Empty);
                if (!string.IsNullOrWhiteSpace(textClean))
                {
                    return textClean.ToLower().Replace("'", "''");
                }
            }
            return null;
        }

        /// <summary>
        /// Field names and values read from filter, filter entry and material records. EXACT,
        /// REFERENCE, RANGE and STRING are the expression_type values handled in
        /// BuildFilterCondition.
        /// </summary>
        private const string TABLE_NAME = "table_name";
        private const string VALUE_NUMBER_EXACT = "value_number_exact";
        private const string EXPRESSION_TYPE = "expression_type";
        private const string EXACT = "EXACT";
        private const string IS_FREE_RANGE = "is_free_range";
        private const string COLUMN_NAME = "column_name";

        private const string PROPERTY_KEY = "property_key";
        private const string SIZE = "size";
        private const string SIZE_ENDLESS = "size_endless";
        private const string VALUE_KEY = "value_key";
        private const string REFERENCE = "REFERENCE";
        private const string RANGE = "RANGE";
        private const string VALUE_REFERENCE = "value_reference";
        private const string STRING = "STRING";
        private const string VALUE_NUMBER_RANGE_MIN = "value_number_range_min";
        private const string VALUE_NUMBER_RANGE_MAX = "value_number_range_max";
        private const string VALUE_TEXT = "value_text";
    }
}
