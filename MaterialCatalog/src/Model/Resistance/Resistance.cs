/*
 * One resistance in the catalog, with its id, name, description, note and key, and the levels it
 * has.
 */
using System.Collections.Generic;

namespace MaterialCatalog.Model.Resistance
{
    public class Resistance
    {
        public int id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string note { get; set; }
        public string key { get; set; }
        public List<Level> levels { get; set; }
    }
}
