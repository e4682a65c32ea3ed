// Stands in for Android.Content.Res.Resources and Configuration of Mono.Android: the app's resources, at density 1.
using Android.Graphics.Drawables;
using Android.Util;
using AndroidHost.Ui;

namespace Android.Content.Res
{
    public partial class Resources : Java.Lang.Object
    {
        internal static readonly Resources Shared = new Resources();

        internal Resources()
        {
        }

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public float GetDimension(int id)
        {
            return ResourceTable.GetDimension(id);
        }

        public Drawable GetDrawable(int id)
        {
            return Drawable.FromResource(id);
        }

        public partial class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message)
                : base(message)
            {
            }
        }
    }

    public partial class Configuration : Java.Lang.Object
    {
    }
}
