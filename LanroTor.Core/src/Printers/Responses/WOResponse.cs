namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Gets model name and firmware version in String format
    /// </summary>
    public class WOResponse {
        public string ModelName { get; set; }
        public string Version { get; set; }
        public override string ToString() {
            // There are no braces, unlike the other responses; a null field prints as empty.
            return string.Format("WO{0},{1}", ModelName, Version);           
        }
    }
}
