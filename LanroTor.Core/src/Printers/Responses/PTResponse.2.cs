/*
 * Holds an index code and a time, rendered as {PT;code,time|} with the code first.
 */
namespace LanroTor.Core.Printers.Responses
{
    public class PTResponse
    {
        public int Time { get; set; }
        public string IndexCode { get; set; }

        public override string ToString()
        {
            return "{PT;" + IndexCode + "," + Time.ToString() + "|}";
        }
    }
}
