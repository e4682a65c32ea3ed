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

        public int ToArgb()
        {
            return argb;
        }
    }

    /// <summary>
    /// Drawing options; a null paint draws plainly.
    /// </summary>
    public partial class Paint : Java.Lang.Object
    {
    }
}
