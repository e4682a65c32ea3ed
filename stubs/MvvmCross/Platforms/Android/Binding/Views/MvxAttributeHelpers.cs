// Stands in for MvvmCross.Platforms.Android.Binding.Views.MvxAttributeHelpers of MvvmCross: the item template attributes of list views in layouts.
using Android.Content;
using Android.Util;
using Android.Views;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    /// <summary>
    /// Reads local:MvxItemTemplate / local:MvxDropDownItemTemplate (namespace res-auto, a
    /// "@layout/..." reference); 0 when the attribute is absent.
    /// </summary>
    public static class MvxAttributeHelpers
    {
        public const string ItemTemplateAttribute = "MvxItemTemplate";
        public const string DropDownItemTemplateAttribute = "MvxDropDownItemTemplate";

        public static int ReadListItemTemplateId(Context context, IAttributeSet attrs)
        {
            return ReadTemplateId(attrs, ItemTemplateAttribute);
        }

        public static int ReadDropDownListItemTemplateId(Context context, IAttributeSet attrs)
        {
            return ReadTemplateId(attrs, DropDownItemTemplateAttribute);
        }

        private static int ReadTemplateId(IAttributeSet attrs, string attribute)
        {
            return attrs?.GetAttributeResourceValue(LayoutInflater.AppNamespace, attribute, 0) ?? 0;
        }
    }
}
