/*
 * Carries the PS usage values decoded by LanroTorResponse.PSResponseParse. That parser fills only
 * the field selected by DD and leaves the rest at -1.
 */
namespace LanroTor.Core.Printers.Responses {
    /// <summary>
    /// Has machine usage data for ESC/VCT command PS.
    /// </summary>
    public class PSResponse {
        public int TotalLength { get; set; }
        public int PrintPages { get; set; }
        public int ColdStarts { get; set; }
        public int CutTimes { get; set; }
        public int DoorTimes { get; set; }
        public int OptTimes { get; set; }
        public int CutErrorTimes { get; set; }
        public int AABatTimes { get; set; }
        public int LiBatTimes { get; set; }
        public float DC { get; set; }
        public float AA { get; set; }
        public int AAPercent { get; set; }
        public float Li { get; set; }
        public int LiPercent { get; set; }
        public byte DD { get; set; }
        /// <summary>
        /// XXXX, YYYY and ZZ hold raw reply slices that are kept for every DD code.
        /// </summary>
        public byte[] XXXX { get; set; }
        public byte[] YYYY { get; set; }
        public byte[] ZZ { get; set; }

        /// <summary>
        /// The text shows the fourteen decoded values followed by DD, but not the raw slices.
        /// </summary>
        public override string ToString() {
            return string.Format("{{PS;{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14}|}}", TotalLength, PrintPages, ColdStarts, CutTimes, DoorTimes, OptTimes, CutErrorTimes, AABatTimes, LiBatTimes, DC, AA, AAPercent, Li, LiPercent, DD);
        }
    }
}
