namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Has recommended cut length data for ESC/VCT command GZ.
    /// </summary>
    public partial class GZResponse {
        /// <summary>
        /// Parsed from four ASCII digits; -1 on failure.
        /// </summary>
        public int Length { get; set; }
    }
}
