namespace LanroTor.Core.Printers.Responses
{
    /// <summary>
    /// Get label attribute response. 
    /// {DT;500,2,2,1|}
    /// </summary>
    public class DTResponse
    {
        /// <summary>
        /// Label number.
        /// </summary>
        public int TotalLabel { get; set; }
        /// <summary>
        /// Paper color (@MaterialColorEnum)
        /// </summary>
        public MaterialColorEnum PaperColor { get; set; }
        /// <summary>
        /// Ribbin color (@MaterialColorEnum)
        /// </summary>
        public MaterialColorEnum RibbColor { get; set; }
        /// <summary>
        /// Material type (@MaterialTypeEnum)
        /// </summary>
        public MaterialTypeEnum LabelType { get; set; }

        /// <summary>
        /// Renders the reply in the same "{DT;...|}" shape the summary shows; the three enum fields
        /// print as their member names, not their numbers.
        /// </summary>
        public override string ToString()
        {
            return "{DT;" + TotalLabel.ToString() + "," + PaperColor.ToString() + "," + RibbColor.ToString() + "," + LabelType.ToString() + "|}";
        }
    }
}
