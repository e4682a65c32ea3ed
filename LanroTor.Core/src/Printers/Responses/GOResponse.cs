namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Gets calibration values for opto coupler.
    /// </summary>
    public partial class GOResponse {
        /// <summary>
        /// Two raw ASCII characters, not parsed.
        /// </summary>
        public string OptocouplerCalibrationValue { get; set; }
    }
}
