namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Has index code and model name section data for ESC/VCT command PA.
    /// </summary>
    public class PAResponse {
        /// <summary>
        /// Index code. (Column number on database)
        /// </summary>
        public string IndexCode { get; set; }
        /// <summary>
        /// Model name section. (Row number of database)
        /// </summary>
        public string ModelNameSection { get; set; }
        /// <summary>
        /// Values are trimmed before they get here, so no padding shows.
        /// </summary>
        public override string ToString() {
            return string.Format("{{PA;{0},{1}|}}", IndexCode, ModelNameSection);
        }
    }
}
