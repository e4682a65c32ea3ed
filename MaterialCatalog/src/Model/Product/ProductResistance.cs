/*
 * One resistance of a product, with its key, name and level options.
 */
using System.Collections.Generic;

namespace MaterialCatalog.Model.Product
{
    public class ProductResistance
    {
        public string key { get; set; }
        public string name { get; set; }
        public List<ProductResistanceLevel> options { get; set; }
    }
}
