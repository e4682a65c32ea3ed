namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Has HLC1 & HLC2 values for machine calibration.
    /// </summary>
    public partial class HLResponse {
        /// <summary>
        /// Holds a sign and three digits, e.g. "+123".
        /// </summary>
        public string CalibrationValue { get; set; }
    }
}
