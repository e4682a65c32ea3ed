/*
 * One product as data, with its included accessories beside it.
 */
namespace MaterialCatalog.Model.Product
{
    public class OneProductResponse
    {
        public Product data { get; set; }
        public IncludesProduct included { get; set; }
    }
}
