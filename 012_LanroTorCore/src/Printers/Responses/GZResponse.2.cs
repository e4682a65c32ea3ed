namespace LanroTor.Core.Printers.Responses
{
    /// <summary>
    /// Holds the length reply as an integer, printed back inside "{GZ;...|}".
    /// </summary>
    public class GZResponse
    {
        public int Length { get; set; }

        public override string ToString()
        {
            return "{GZ;" + Length.ToString() + "|}";
        }
    }
}
