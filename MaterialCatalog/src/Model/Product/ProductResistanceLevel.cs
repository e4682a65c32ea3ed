/*
 * One level of a product resistance, with its id, name, key, and ink and system lists.
 */
using System.Collections.Generic;

namespace MaterialCatalog.Model.Product
{
    public class ProductResistanceLevel
    {
        public int id { get; set; }
        public string name { get; set; }
        public string key { get; set; }
        public List<ProductResistanceLevelSystemsInks> options { get; set; }
    }
}
