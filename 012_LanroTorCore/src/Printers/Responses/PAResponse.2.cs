namespace LanroTor.Core.Printers.Responses
{
    public class PAResponse
    {
        public string ModelNameSection { get; set; }
        public string IndexCode { get; set; }

        public override string ToString()
        {
            // IndexCode is written before ModelNameSection, the reverse of the order the
            // properties are declared in.
            return "{PA;" + IndexCode + "," + ModelNameSection + "|}";
        }
    }
}
