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

        public Configuration Configuration { get; } = new Configuration();

        public string GetString(int id)
        {
            return ResourceTable.GetString(id);
        }

        public float GetDimension(int id)
        {
            return ResourceTable.GetDimension(id);
        }

        /// <summary>
        /// Rounded, at least 1 for a positive size.
        /// </summary>
        public int GetDimensionPixelSize(int id)
        {
            var value = ResourceTable.GetDimension(id);
            var size = (int)(value + 0.5f);
            return size == 0 && value > 0 ? 1 : size;
        }

        public int GetDimensionPixelOffset(int id)
        {
            return (int)ResourceTable.GetDimension(id);
        }

        public Android.Graphics.Color GetColor(int id)
        {
            return new Android.Graphics.Color(ResourceTable.GetColor(id));
        }

        public Drawable GetDrawable(int id)
        {
            return Drawable.FromResource(id);
        }

        /// <summary>
        /// The id of a resource by name ("item_project" with type "layout", or "layout/item_project"); 0 if none.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var slash = name.IndexOf('/');
            if (slash >= 0)
            {
                defType = name.Substring(0, slash).TrimStart('@');
                name = name.Substring(slash + 1);
            }
            return defPackage == "android" ? ResourceTable.Resolve("@android:" + defType + "/" + name) : ResourceTable.Find(defType, name);
        }

        public string GetResourceEntryName(int id)
        {
            var name = ResourceTable.NameOf(id) ?? throw ResourceTable.NotFound(id);
            return name.Substring(name.IndexOf('/') + 1);
        }

        public string GetResourceTypeName(int id)
        {
            var name = ResourceTable.NameOf(id) ?? throw ResourceTable.NotFound(id);
            var type = name.Substring(0, name.IndexOf('/'));
            return type.StartsWith("android:", System.StringComparison.Ordinal) ? type.Substring(8) : type;
        }

        public string GetResourceName(int id)
        {
            var name = ResourceTable.NameOf(id) ?? throw ResourceTable.NotFound(id);
            return name.StartsWith("android:", System.StringComparison.Ordinal) ? name : AppPackage.PackageName + ":" + name;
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
