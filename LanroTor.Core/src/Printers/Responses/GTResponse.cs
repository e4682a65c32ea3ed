namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Has cutting time data for ESC/VCT command GT.
    /// </summary>
    public partial class GTResponse {
        /// <summary>
        /// Parsed from four ASCII digits; -1 on failure.
        /// </summary>
        public int Time { get; set; }
    }
}
