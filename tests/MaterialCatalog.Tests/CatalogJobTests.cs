/*
 * Runs the catalog controllers against a shipped SQLite catalog built by ShippedCatalog. The tests
 * cover product lists with filters, paging and search, filter options narrowed by other
 * selections, and single materials with their info, resistances, matfiles and accessories. They
 * also cover competitor products and translations with fallback languages. Request packs each
 * filter as an id with its selected entry ids, and most tests build a ProductsController over the
 * repository and a database factory for the same file.
 */
using MaterialCatalog.Controllers;
using MaterialCatalog.Database;
using MaterialCatalog.Model.Product;
using Xunit;

namespace MaterialCatalog.Tests
{
    public class CatalogJobTests
    {
        /// <summary>
        /// Filters default to none; each tuple becomes a FilterItem whose entries are the selected
        /// option ids.
        /// </summary>
        private static ProductRequest Request(string q = null, int page = 1, int perPage = 10, params (string id, int[] entries)[] filters)
        {
            return new ProductRequest
            {
                q = q,
                page = page,
                per_page = perPage,
                filters = filters.Select(f => new FilterItem(f.id, f.entries.ToList())).ToList()
            };
        }

        [Fact]
        public async Task J15_CatalogOnShippedDatabase()
        {
            var repo = await ShippedCatalog.Repository();
            // The repository cache must be ready before filters and translations are read from it.
            Assert.True(repo.IsCacheReady);
            var filters = repo.GetFilters();
            Assert.Equal(new[] { "Materialart", "Größe", "Farbe", "Chemikalienbeständigkeit" }, filters.Select(f => f.name));
            Assert.Equal(new[] { "10 mm", "25 mm", "50 mm", "Endlos" }, filters[1].options.Select(o => o.name));

            var factory = new CatalogDatabaseFactory(ShippedCatalog.DbPath);
            var products = new ProductsController(repo, factory, null, Path.GetTempPath(), false);

            // yellow: M-200, M-400, M-300 in priority order; page 2 of 2 per page
            var list = products.FetchMaterialsList(Request(page: 2, perPage: 2, filters: ("3", new[] { 32 })));
            // The total counts all three matches, although page 2 holds only one.
            Assert.Equal(3, list.meta.total);
            Assert.Equal(new[] { "M-300" }, list.data.Select(p => p.lannorel_number));
            // Filter metadata comes back in the order 3, 1, 2, not sorted by id.
            Assert.Equal(new[] { "3", "1", "2" }, list.meta.filters.Select(f => f.id));

            // Options of filter 4 with nothing selected.
            Assert.Equal(new[] { 42 }, products.FetchFilterOptions(4, Request()).meta.filters.Single().options);

            var one = products.FetchMaterial(1);
            Assert.Equal("Weiße Polyesteretiketten", one.data.description);
            // Info carries one single-valued entry each for type, size, colour and temperature.
            Assert.Equal(new[] { "Polyester", "25 [mm]", "Weiß", "120 [°C]" }, one.data.info.Select(i => (string)i.value.Single()));
            var level = one.data.resistances.Single().options.Single();
            Assert.Equal((2, "Hoch"), (level.id, level.name));
            Assert.Equal(new[] { "THERMOMARK CARD", "THERMOMARK ROLL" }, level.options.Single().systems);
            Assert.Equal(new[] { "M-100_card.mat", "M-100_roll.mat" }, one.data.material_files.Select(f => f.file_name));
            Assert.Equal("A-900", one.included.accessories.Single().lannorel_number);
            // Product 3's size reads Endlos instead of a millimetre value.
            Assert.Equal("Endlos", products.FetchMaterial(3).data.info[1].value.Single());

            Assert.Equal("M-300_roll.mat", products.GetProductByArticle("M-300").material_files.Single().file_name);
            // This lookup needs an open connection, which is disposed after use.
            using (var conn = factory.GetConnectedDatabase())
            {
                Assert.Equal(new[] { "cable_marking", "terminal_marking" }, products.GetWizardAppTypesByArticle("M-200", conn));
            }
            var competitors = products.GetCompetitorProducts("91", Request());
            Assert.Equal(2, competitors.meta.total);
            Assert.Equal(new[] { "AC-10Y", "AC-25W" }, competitors.data.Select(p => p.lannorel_number));

            var resistance = new ResistanceController(repo).GetResistance("chemical_resistance");
            Assert.Equal("Tested at room temperature", resistance.note);
            Assert.Equal(new[] { (1, "low", "Gering"), (2, "high", "Hoch") }, resistance.levels.Select(l => (l.id, l.key, l.name)));
        }

        /// <summary>
        /// Each row gives the selected size entries and the product ids expected for them.
        /// </summary>
        [Theory]
        [InlineData(new[] { 22 }, new[] { 1 })]
        [InlineData(new[] { 21, 23 }, new[] { 1, 2, 4 })]
        [InlineData(new[] { 21, 22, 24 }, new[] { 1, 2, 3 })]
        [InlineData(new[] { 21, 24 }, new[] { 2, 3 })]
        public async Task SizeFilter_FreeRangeAndEndless(int[] sizeEntries, int[] expectedIds)
        {
            var products = await ShippedCatalog.Products();
            var list = products.FetchMaterialsList(Request(filters: ("2", sizeEntries)));
            // Results are sorted before comparing, since the list comes back in priority order.
            Assert.Equal(expectedIds, list.data.Select(p => p.id).OrderBy(id => id));
            Assert.Equal(expectedIds.Length, list.meta.total);
        }

        [Theory]
        [InlineData("AC-25", 0, new[] { 1 })]
        [InlineData(" Yellow 50 ", 0, new[] { 4 })]
        [InlineData("acme", 32, new[] { 2 })]
        public async Task Search_MatchesMaterialsAndLinkedCompetitors(string q, int color, int[] expectedIds)
        {
            var products = await ShippedCatalog.Products();
            // Colour 0 means no colour filter. The query matches materials and the competitor
            // products linked to them, and surrounding blanks do not prevent a match.
            var list = products.FetchMaterialsList(color == 0 ? Request(q) : Request(q, filters: ("3", new[] { color })));
            Assert.Equal(expectedIds, list.data.Select(p => p.id));
            Assert.Equal(expectedIds.Length, list.meta.total);
        }

        [Theory]
        [InlineData(1, new[] { 11 })]
        [InlineData(3, new[] { 32 })]
        public async Task FilterOptions_OnlyEntriesThatStillMatch(int target, int[] expected)
        {
            var products = await ShippedCatalog.Products();
            // polyester 50 mm is M-400 only (yellow)
            var request = Request(filters: new[] { ("1", new[] { 11 }), ("2", new[] { 23 }) });
            // Options for the target filter are limited to entries still matching the other
            // selection, so each target yields a single entry.
            var found = products.FetchFilterOptions(target, request).meta.filters;
            Assert.Equal(expected, found.Single().options);
        }

        [Fact]
        public async Task Competitors_WithFilterAndWithoutWizardColumns()
        {
            // Builds a copy of the catalog with both wizard columns dropped; competitors must
            // still be listed, with empty wizard types.
            var dbPath = ShippedCatalog.Build("nowizard.db",
                "ALTER TABLE material DROP COLUMN wizard_app_type1; ALTER TABLE material DROP COLUMN wizard_app_type2;");
            var products = await ShippedCatalog.Products(dbPath);
            var polyester = products.GetCompetitorProducts("91", Request(filters: ("1", new[] { 11 })));
            Assert.Equal(1, polyester.meta.total);
            Assert.Empty(polyester.data.Single().wizard_application_types);
            Assert.Equal("AC-25W", polyester.data.Single().lannorel_number);
        }

        [Fact]
        public async Task Matfiles_OnlyForSupportedDevices()
        {
            var products = await ShippedCatalog.Products(platform: new RollOnlyPlatform());
            var file = products.GetProductByArticle("M-100").material_files.Single();
            // Only the D16 matfile is kept, and it is named by the platform.
            Assert.Equal(("M-100_roll.mat", "THERMOMARK ROLL"), (file.file_name, file.device_name));
        }

        [Fact]
        public async Task UnknownIdsAndKeys()
        {
            var products = await ShippedCatalog.Products();
            // An unknown article throws, while unknown ids elsewhere give null or empty data.
            Assert.Throws<IndexOutOfRangeException>(() => products.GetProductByArticle("X-1"));
            // Id 0 returns no response at all, whereas id 99 returns one without data.
            Assert.Null(products.FetchMaterial(0));
            Assert.Null(products.FetchMaterial(99).data);
            Assert.Empty(products.GetCompetitorProducts("999", Request()).data);
            Assert.Null(new ResistanceController(await ShippedCatalog.Repository()).GetResistance("uv_resistance"));
        }

        [Theory]
        [InlineData("de_DE", "en_US", "es_ES", "Materialart", "Tested at room temperature")]
        [InlineData("fr_FR", "it_IT", "en_US", "Material type", "Tested at room temperature")]
        [InlineData("fr_FR", "it_IT", "es_ES", "<<filter_101:fr_FR>>", "<<resistance_503:fr_FR>>")]
        public async Task Translation_PrimarySecondaryFallback(string primary, string secondary, string fallback, string filterName, string note)
        {
            // Lookup tries the primary language, then the secondary, then the fallback. When none
            // of them has a text, a placeholder with the key and the primary language comes back.
            var repo = await ShippedCatalog.Repository(null, primary, secondary, fallback);
            Assert.Equal(filterName, repo.GetTranslationForId(repo.filters[1], "filter_name__t9n"));
            Assert.Equal(note, repo.GetTranslationForId(repo.resistance["chemical_resistance"][1], "resistance_note__t9n"));
        }

        private class RollOnlyPlatform : IMatfilePlatformAccessManager
        {
            /// <summary>
            /// Only device code D16 is supported and named; every other code is unsupported and
            /// gets no name.
            /// </summary>
            public bool IsSupportedPrintingDevice(string deviceCode) => deviceCode == "D16";

            public string GetPrintingDeviceNameByCode(string deviceCode) => deviceCode == "D16" ? "THERMOMARK ROLL" : null;
        }
    }
}
