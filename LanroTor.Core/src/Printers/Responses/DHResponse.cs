namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Has data cache state for ESC/VCT command DH.
    /// </summary>
    public class DHResponse {
        public int Cache { get; set; }

        public override string ToString() {
            // -1 means the cache code was not recognised.
            return string.Format("{{DH;{0}|}}", Cache);
        }
    }
}
