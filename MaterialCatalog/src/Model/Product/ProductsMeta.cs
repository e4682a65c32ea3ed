/*
 * Total product count and the filter items returned with one page.
 */
using System.Collections.Generic;

namespace MaterialCatalog.Model.Product
{
    public class ProductsMeta
    {
        public int total { get; set; }
        public List<FilterItem> filters { get; set; }
    }
}
