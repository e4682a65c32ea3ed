/*
 * Holds a reply's fields and counters, but ToString renders only DD and the three byte arrays,
 * each decoded as UTF-8, as {PS;DD,XXXX,YYYY,ZZ|}. The counters and float fields are left out, and
 * a null array makes Encoding.GetString throw ArgumentNullException.
 */
using System.Text;

namespace LanroTor.Core.Printers.Responses
{
    public class PSResponse
    {
        public int DD { get; set; }
        public byte[] XXXX { get; set; }
        public byte[] YYYY { get; set; }
        public byte[] ZZ { get; set; }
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
        public float Li { get; set; }
        public int AAPercent { get; set; }
        public int LiPercent { get; set; }
        public override string ToString()
        {
            return "{PS;" + DD.ToString() + "," + Encoding.UTF8.GetString(XXXX) + "," + Encoding.UTF8.GetString(YYYY)
                    + "," + Encoding.UTF8.GetString(ZZ) + "|}";
        }
    }
}
