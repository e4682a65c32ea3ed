namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Returns the firmware version.
    /// </summary>
    public class DBResponse {
        public string FirmwareVersion { get; set; }

        public override string ToString() {
            // Formats like the reply frame, e.g. "{DB;272|}".
            return string.Format("{{DB;{0}|}}", FirmwareVersion);
        }
    }
}
