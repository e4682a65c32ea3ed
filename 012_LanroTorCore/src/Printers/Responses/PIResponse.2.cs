namespace LanroTor.Core.Printers.Responses
{
    /// <summary>
    /// Holds the info reply as raw text, printed back inside "{PI;...|}".
    /// </summary>
    public class PIResponse
    {
        public string Info { get; set; }

        public override string ToString()
        {
            return "{PI;" + Info + "|}";
        }
    }
}
