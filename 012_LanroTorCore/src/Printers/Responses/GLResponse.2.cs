using Valrenia.POVX.Printers.Config;

namespace LanroTor.Core.Printers.Responses
{
    /// <summary>
    /// Holds the language reply; the enum prints by member name inside "{GL;...|}".
    /// </summary>
    public class GLResponse
    {
        public LanguageEnum Language { get; set; }

        public override string ToString()
        {
            return "{GL;" + Language.ToString() + "|}";
        }
    }
}
