namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Has material name from the squarish identification part for ESC/VCT command DP.
    /// </summary>
    public class DPResponse {
        public string MaterialName { get; set; }

        public override string ToString() {
            // Prints an empty name when no separator was found.
            return string.Format("{{DP;{0}|}}", MaterialName);
        }
    }
}
