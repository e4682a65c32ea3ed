namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Has total cutting length and total cutting time for an ESC/VCT command DC.
    /// </summary>
    public class DCResponse {
        /// <summary>
        /// Total cutting length.
        /// </summary>
        public int Length { get; set; }
        /// <summary>
        /// Total cutting time (in quarter of a second).
        /// </summary>
        public int Time { get; set; }

        /// <summary>
        /// Braces are doubled so that string.Format writes literal ones.
        /// </summary>
        public override string ToString() {
            return string.Format("{{DC;{0},{1}|}}", Length, Time);
        }
    }
}
