/*
 * Holds the decoded DT values, filled by LanroTorResponse.DTResponseParse: label type, paper and
 * ribbon colours, and total label count. The Get methods return the same values as the properties,
 * and ToString writes them as {DT;...|} text.
 */
using System;

namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Has material color data for ESC/VCT command DT.
    /// </summary>
    public class DTResponse {
        public MaterialTypeEnum LabelType { get; set; }
        /// <summary>
        /// Includes data end type
        /// </summary>
        public MaterialColorEnum PaperColor { get; set; }
        public MaterialColorEnum RibbColor { get; set; }
        public int TotalLabel { get; set; }

        public override String ToString() {
            return "{DT;" + LabelType + "," + PaperColor + "," + RibbColor + "," + TotalLabel + "|}";
        }

        public MaterialTypeEnum GetLabelType() {
            return LabelType;
        }

        public MaterialColorEnum GetRibbColor() {
            return RibbColor;
        }

        public MaterialColorEnum GetPaperColor() {
            return PaperColor;
        }
        public int GetTotalLabel() {
            return TotalLabel;
        }
    }
}
