using Valrenia.POVX.Printers.Config;

namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Has language code for ESC/VCT command GL.
    /// </summary>
    public partial class GLResponse {
        /// <summary>
        /// INVALID marks an unknown code.
        /// </summary>
        public LanguageEnum Language { get; set; }
    }
}
