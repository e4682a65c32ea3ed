namespace LanroTor.Core.Utils.Constants
{
    /// <summary>
    /// Two-digit test graph codes sent as text.
    /// </summary>
    public class TestCodeConstant
    {
        /// <summary>
        /// Three segment graph
        /// </summary>
        public const string GRAPH_THREE_SEGMENT = "00";

        /// <summary>
        /// Grid graph
        /// </summary>
        public const string GRAPH_GRID = "01";

        /// <summary>
        /// Ruler graph
        /// </summary>
        public const string GRAPH_RULER = "02";

        /// <summary>
        /// Logo graph
        /// </summary>
        public const string GRAPH_LOGO = "03";
    }
}
