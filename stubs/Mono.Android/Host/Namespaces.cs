// Stands in for the namespaces of Mono.Android, AndroidX and Java that the app imports but takes nothing from (a namespace exists only with a type in it).
namespace Android.Media
{
    internal static class NamespaceMarker
    {
    }
}

namespace Android.Text.Format
{
    internal static class NamespaceMarker
    {
    }
}

namespace Android.Transitions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Java.Security
{
    internal static class NamespaceMarker
    {
    }
}

namespace AndroidX.AppCompat.Graphics.Drawable
{
    internal static class NamespaceMarker
    {
    }
}

namespace AndroidX.Core.App
{
    internal static class NamespaceMarker
    {
    }
}

namespace AndroidX.Core.View
{
    internal static class NamespaceMarker
    {
    }
}
