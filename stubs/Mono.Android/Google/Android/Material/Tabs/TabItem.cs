// Stands in for Google.Android.Material.Tabs.TabItem of Xamarin.Google.Android.Material: a tab written in a TabLayout's layout XML.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Google.Android.Material.Tabs
{
    /// <summary>
    /// Not a view of its own: the TabLayout it is added to makes a tab with its text.
    /// </summary>
    public sealed class TabItem : View
    {
        public TabItem(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            var text = attrs?.GetAttributeValue(LayoutInflater.AndroidNamespace, "text");
            Text = text == null ? null : AndroidHost.Ui.ResourceTable.ResolveText(text);
        }

        public string Text { get; }
    }
}
