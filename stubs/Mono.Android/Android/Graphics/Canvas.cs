// Stands in for Android.Graphics.Canvas of Mono.Android: draws onto a bitmap's pixels (source-over).
namespace Android.Graphics
{
    public partial class Canvas : Java.Lang.Object
    {
        private readonly Bitmap bitmap;

        public Canvas(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public void DrawColor(Color color)
        {
            var pixels = bitmap.Pixels;
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Blend(color.ToArgb(), pixels[i]);
            }
        }

        /// <summary>
        /// Draws the source with its top-left corner at (left, top); what falls outside is cut off.
        /// </summary>
        public void DrawBitmap(Bitmap source, float left, float top, Paint paint)
        {
            int x0 = (int)System.Math.Round(left);
            int y0 = (int)System.Math.Round(top);
            var target = bitmap.Pixels;
            var src = source.Pixels;
            // paint is ignored here. Android applies its alpha, color filter and transfer mode.
            for (int y = 0; y < source.Height; y++)
            {
                int ty = y0 + y;
                if (ty < 0 || ty >= bitmap.Height)
                {
                    continue;
                }
                for (int x = 0; x < source.Width; x++)
                {
                    int tx = x0 + x;
                    if (tx < 0 || tx >= bitmap.Width)
                    {
                        continue;
                    }
                    int i = ty * bitmap.Width + tx;
                    target[i] = Blend(src[y * source.Width + x], target[i]);
                }
            }
        }

        private static int Blend(int src, int dst)
        {
            int sa = (src >> 24) & 0xFF;
            if (sa == 0xFF)
            {
                return src;
            }
            if (sa == 0)
            {
                return dst;
            }
            int da = (dst >> 24) & 0xFF;
            int outA = sa + da * (255 - sa) / 255;
            int Channel(int shift)
            {
                int s = (src >> shift) & 0xFF;
                int d = (dst >> shift) & 0xFF;
                return outA == 0 ? 0 : (s * sa + d * da * (255 - sa) / 255) / outA;
            }
            return (outA << 24) | (Channel(16) << 16) | (Channel(8) << 8) | Channel(0);
        }
    }
}
