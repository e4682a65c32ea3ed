/*
 * Holds a display name and a unit string, both set once in the constructor and exposed read-only
 * through IConfigurablePresentation.
 */
namespace Valrenia.POVX.Printers.Config
{
    public class ConfigurableValuePresentation : IConfigurablePresentation
    {
        public ConfigurableValuePresentation(string name, string unit)
        {
            this.Name = name;
            this.Unit = unit;
        }

        public string Name { get; }

        public string Unit { get; }
    }
}
