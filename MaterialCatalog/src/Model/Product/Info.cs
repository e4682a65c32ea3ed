/*
 * A named product property with a list of untyped values.
 */
using System.Collections.Generic;

namespace MaterialCatalog.Model.Product
{
    public class Info
    {
        public string name { get; set; }
        public List<object> value { get; set; }
    }
}
