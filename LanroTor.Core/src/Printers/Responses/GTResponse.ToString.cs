/*
 * Renders Time through its ToString inside {GT;…|} response text.
 */
namespace LanroTor.Core.Printers.Responses
{
    public partial class GTResponse
    {
        public override string ToString()
        {
            return "{GT;" + Time.ToString() + "|}";
        }
    }
}
