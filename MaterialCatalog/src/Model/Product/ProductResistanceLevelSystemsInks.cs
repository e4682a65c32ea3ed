using System.Collections.Generic;

namespace MaterialCatalog.Model.Product
{
    /// <summary>
    /// The inks and printing systems that reach one resistance level.
    /// </summary>
    public class ProductResistanceLevelSystemsInks
    {
        public List<string> inks { get; set; }
        public List<string> systems { get; set; }
    }
}
