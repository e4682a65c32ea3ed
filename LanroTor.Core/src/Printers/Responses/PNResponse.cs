namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Has machine serial number for ESC/VCT command PN.
    /// </summary>
    public class PNResponse {
        public string SerialNO { get; set; }
        /// <summary>
        /// Prints all 11 characters as joined by the parser.
        /// </summary>
        public override string ToString() {
            return string.Format("{{PN;{0}|}}", SerialNO);
        }
    }
}
