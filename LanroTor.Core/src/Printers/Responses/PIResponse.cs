namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Has machine serial number for ESC/VCT command PI.
    /// </summary>
    public partial class PIResponse {
        /// <summary>
        /// Four ASCII characters taken from bytes 4 to 7.
        /// </summary>
        public string Info { get; set; }
    }
}
