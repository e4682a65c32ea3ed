namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Has year, month and day data for ESC/VCT command PC.
    /// </summary>
    public partial class PCResponse {
        public string Year { get; set; }
        public string Month { get; set; }
        public string Day { get; set; }
        /// <summary>
        /// All three fields are raw text, printed as received.
        /// </summary>
        public override string ToString() {
            return string.Format("{{PC;{0},{1},{2}|}}", Year, Month, Day);
        }
    }
}
