/*
 * Builds a Resistance and its levels from the repository's rows for one property key, reading
 * names and texts through the repository's translation lookups.
 */
using System.Collections.Generic;
using System.Linq;
using MaterialCatalog.Database;
using MaterialCatalog.Model.Resistance;

namespace MaterialCatalog.Controllers
{
    public class ResistanceController
    {
        private readonly CatalogRepository repo;

        public ResistanceController(CatalogRepository repo) {
            this.repo = repo;
        }

        /// <summary>
        /// Returns null when the key is absent or has no rows. Otherwise the header fields come
        /// from the first row, and every row, including the first, becomes a Level in enumeration
        /// order.
        /// </summary>
        public Resistance GetResistance(string propertyKey)
        {
            if (repo.resistance.TryGetValue(propertyKey, out var rows))
            {
                if (rows.Count > 0)
                {
                    var first = rows.First();
                    var resistanceId = first.Key;
                    var row = first.Value;

                    var resistanceName = repo.GetTranslationForId(row, "resistance_name__t9n");
                    var resistance = new Resistance
                    {
                        id = row.getId(),
                        name = resistanceName,
                        description = repo.GetTranslationForId(row, "resistance_description__t9n"),
                        note = repo.GetTranslationForId(row, "resistance_note__t9n"),
                        key = propertyKey
                    };

                    // At least one row exists here, so levels is non-null once this loop ends.
                    foreach (var entry in rows)
                    {
                        var levelRow = entry.Value;
                        if (resistance.levels == null)
                        {
                            resistance.levels = new List<Level>();
                        }
                        // The level id is the row's dictionary key, while the resistance id comes
                        // from row.getId(). The level key reads the value key behind the level
                        // name field rather than its translation.
                        resistance.levels.Add(new Level
                        {
                            id = entry.Key,
                            name = repo.GetTranslationForId(levelRow, "resistance_level_name__t9n"),
                            key = repo.GetValueKeyForId(levelRow, "resistance_level_name__t9n"),
                            description = repo.GetTranslationForId(levelRow, "resistance_level_description__t9n")
                        });
                    }

                    return resistance;
                }
            }
            return null;
        }
    }
}
