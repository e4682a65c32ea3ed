/*
 * Holds a label together with its separator kind, a position and an include-line flag.
 */
using Valrenia.POVX.Printers.Print;

namespace LanroTor.Core.Labels
{
    public class Coordinate
    {
        public SingleLabel Label { get; set; }
        public SplitLineEnum Separator { get; set; }
        public int Position { get; set; }
        public bool IncludeLine { get; set; }
    }
}
