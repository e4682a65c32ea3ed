/*
 * Holds the accessory products included alongside one product response.
 */
using System.Collections.Generic;

namespace MaterialCatalog.Model.Product
{
    public class IncludesProduct
    {
        public List<Product> accessories { get; set; }
    }
}
