/*
 * Holds one catalog filter: its id, sort position, key, name, type, two flags and its list of
 * options.
 */
using System.Collections.Generic;

namespace MaterialCatalog.Model.Filter
{
    public class Filter
    {
        public int id { get; set; }
        public int sort_id { get; set; }
        public string key { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public bool is_free_range { get; set; }
        public bool is_single_choice { get; set; }
        public List<FilterEntry> options { get; set; }
    }
}
