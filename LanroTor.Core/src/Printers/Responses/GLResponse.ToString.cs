/*
 * Renders Language through its ToString inside {GL;…|} response text.
 */
using Valrenia.POVX.Printers.Config;

namespace LanroTor.Core.Printers.Responses
{
    public partial class GLResponse
    {
        public override string ToString()
        {
            return "{GL;" + Language.ToString() + "|}";
        }
    }
}
