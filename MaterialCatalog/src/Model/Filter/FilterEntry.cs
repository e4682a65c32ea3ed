/*
 * Holds one option of a filter: id, sort position, key, name, description and expression type.
 */
namespace MaterialCatalog.Model.Filter
{
    public class FilterEntry
    {
        public int id { get; set; }
        public int sort_id { get; set; }
        public string key { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string expression_type { get; set; }
    }
}
