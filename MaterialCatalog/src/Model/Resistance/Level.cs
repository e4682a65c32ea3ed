/*
 * One level of a resistance: id, name, key and description.
 */
namespace MaterialCatalog.Model.Resistance
{
    public class Level
    {
        public int id { get; set; }
        public string name { get; set; }
        public string key { get; set; }
        public string description { get; set; }
    }
}
