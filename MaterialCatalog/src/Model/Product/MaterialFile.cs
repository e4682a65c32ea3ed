/*
 * Names of one material file: display name, file name, article and device name.
 */
namespace MaterialCatalog.Model.Product
{
    public class MaterialFile
    {
        public string display_name { get; set; }
        public string file_name { get; set; }
        public string article { get; set; }
        public string device_name { get; set; }
    }
}
