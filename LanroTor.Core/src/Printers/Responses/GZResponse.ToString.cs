/*
 * Renders Length as {GZ;length|} text, for example {GZ;30|}.
 */
namespace LanroTor.Core.Printers.Responses
{
    public partial class GZResponse
    {
        public override string ToString()
        {
            return "{GZ;" + Length.ToString() + "|}";
        }
    }
}
