using System.Collections.Generic;

namespace MaterialCatalog.Model.Product
{
    /// <summary>
    /// One page of products with the total count and the filters still usable.
    /// </summary>
    public class Products
    {
        public List<Product> data { get; set; } = new List<Product>();
        public ProductsMeta meta { get; set; } = new ProductsMeta();
    }
}
