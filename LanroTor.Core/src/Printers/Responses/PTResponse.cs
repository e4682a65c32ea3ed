namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Has machine usage time for ESC/VCT command PT.
    /// </summary>
    public class PTResponse {
        /// <summary>
        /// Packed as HHMMSS, e.g. 123456; -1 on failure.
        /// </summary>
        public int Time { get; set; }
        public override string ToString() {
            return string.Format("{{PT;{0}|}}", Time);
        }
    }
}
