/*
 * One catalog product with its text fields, image and info links, info entries, resistances and
 * material files.
 */
using System.Collections.Generic;

namespace MaterialCatalog.Model.Product
{
    public class Product
    {
        public int id { get; set; }
        public string group { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string lannorel_number { get; set; }
        public string info_url { get; set; }
        public string image_url { get; set; }
        public List<Info> info { get; set; }
        public List<ProductResistance> resistances { get; set; }
        public List<MaterialFile> material_files { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, unlike the other lists in this class.
        /// </summary>
        public List<string> wizard_application_types { get; set; } = new List<string>();
    }
}
