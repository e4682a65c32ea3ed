namespace LanroTor.Core.Printers.Responses
{
    public class PNResponse
    {
        /// <summary>
        /// Holds the serial number reply, printed back inside "{PN;...|}".
        /// </summary>
        public string SerialNO { get; set; }

        public override string ToString()
        {
            return "{PN;" + SerialNO + "|}";
        }
    }
}
