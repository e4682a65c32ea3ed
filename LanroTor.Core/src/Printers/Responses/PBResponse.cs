namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Has model name and firmware version data for ESC/VCT command PB.
    /// </summary>
    public class PBResponse {
        public string ModelNO { get; set; }
        /// <summary>
        /// PBResponseParse never sets this, so it stays null unless the caller fills it.
        /// </summary>
        public string FirmwareVersion { get; set; }
        public override string ToString() {
            return string.Format("{{PB;{0},{1}|}}", ModelNO, FirmwareVersion);
        }
    }
}
