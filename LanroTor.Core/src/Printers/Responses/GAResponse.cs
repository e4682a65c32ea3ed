namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Has PC6? Data for ESC/VCT command GA. Calibration value for machine calibration.
    /// </summary>
    public partial class GAResponse {
        /// <summary>
        /// Stays null if the reply was never parsed.
        /// </summary>
        public string ArticleNumber { get; set; }
    }
}
