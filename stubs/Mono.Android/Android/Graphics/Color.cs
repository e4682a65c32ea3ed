// Stands in for Android.Graphics.Color of Mono.Android: one ARGB colour.
namespace Android.Graphics
{
    public partial struct Color
    {
        private readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public byte A => (byte)(argb >> 24);

        public byte R => (byte)(argb >> 16);

        public byte G => (byte)(argb >> 8);

        public byte B => (byte)argb;

        public int ToArgb()
        {
            return argb;
        }

        public static implicit operator int(Color color)
        {
            return color.argb;
        }
    }

    /// <summary>
    /// Drawing options; a null paint draws plainly.
    /// </summary>
    public partial class Paint : Java.Lang.Object
    {
    }
}
