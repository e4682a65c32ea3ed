/*
 * Renders Info inside {PI;…|} response text.
 */
namespace LanroTor.Core.Printers.Responses
{
    public partial class PIResponse
    {
        public override string ToString()
        {
            return "{PI;" + Info + "|}";
        }
    }
}
