/*
 * Lists split-line styles with Description texts and alias names.
 */
using System.ComponentModel;

namespace Valrenia.POVX.Printers.Print
{
    public enum SplitLineEnum
    {
        [Description("Solid")] Solid,
        [Description("Dashed")] Dashed,
        [Description("Cut")] Cut,
        [Description("None")] None,
        [Description("BarCode")] BarCode,
        [Description("Slash")] Slash,
        [Description("WhiteSpace")] WhiteSpace,

        /// <summary>
        /// Each alias reuses a base value: SolidLine and SolideLine equal Solid (0), DottedLine and
        /// DotLine Dashed (1), CutLine Cut (2), Empty and NoLine None (3).
        /// </summary>
        SolidLine = Solid,
        SolideLine = Solid,
        DottedLine = Dashed,
        DotLine = Dashed,
        CutLine = Cut,
        Empty = None,
        NoLine = None
    }
}
