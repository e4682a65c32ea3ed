using System.Collections.Generic;

namespace MaterialCatalog.Model.Product
{
    /// <summary>
    /// A filter id with entry ids (picked ones in a request, available ones in a reply).
    /// </summary>
    public class FilterItem
    {
        public string id { get; set; }
        public List<int> options { get; set; }

        public FilterItem(string id, List<int> options)
        {
            this.id = id;
            this.options = options;
        }
    }
}
