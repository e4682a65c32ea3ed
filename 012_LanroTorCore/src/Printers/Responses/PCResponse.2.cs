namespace LanroTor.Core.Printers.Responses
{
    public class PCResponse
    {
        public string Year { get; set; }
        public string Month { get; set; }
        public string Day { get; set; }

        /// <summary>
        /// Plain concatenation with no separators, so "2023","1","5" gives "202315"; callers must
        /// supply zero-padded parts if the result is to stay unambiguous.
        /// </summary>
        public string GetFactoryTime()
        {
            return Year + Month + Day;
        }
        public override string ToString()
        {
            return "{PC;" + Year + "," + Month + "," + Day + "|}";
        }
    }
}
