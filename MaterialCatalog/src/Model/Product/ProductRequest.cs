using System.Collections.Generic;

namespace MaterialCatalog.Model.Product
{
    /// <summary>
    /// A catalog query: search text, filter picks, paging and what to include.
    /// </summary>
    public class ProductRequest
    {
        public string q { get; set; }
        public List<int> Products { get; set; }
        public int matfiles { get; set; }
        public List<FilterItem> filters { get; set; }
        public bool ignore_competitives { get; set; }
        public List<string> Include { get; set; }
        public int page { get; set; }
        public int per_page { get; set; }
    }
}
