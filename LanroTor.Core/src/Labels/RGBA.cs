/*
 * Unpacks an ARGB int into 0–255 channels; 0xFF102030 gives A 255, R 16, G 32, B 48.
 */
namespace LanroTor.Core.Labels
{
    public class RGBA
    {
        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }
        public int A { get; set; }

        public RGBA(int color)
        {
            A = (color >> 24) & 0xff;
            R = (color >> 16) & 0xff;
            G = (color >> 8) & 0xFF;
            B = color & 0xFF;
        }
    }
}
