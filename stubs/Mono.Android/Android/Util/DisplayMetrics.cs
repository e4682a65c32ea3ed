// Stands in for Android.Util.DisplayMetrics, IAttributeSet and AndroidRuntimeException of Mono.Android.
namespace Android.Util
{
    /// <summary>
    /// A 160 dpi screen: dp equal px.
    /// </summary>
    public partial class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 1f;
    }

    /// <summary>
    /// The attributes of one element of a layout file, with their raw source values ("@string/x", "match_parent").
    /// </summary>
    public partial interface IAttributeSet
    {
        /// <summary>
        /// "Binary XML file line #N" of the element, in errors.
        /// </summary>
        string PositionDescription { get; }

        string GetAttributeValue(string namespaceUri, string name);

        /// <summary>
        /// The id a "@type/name" value names, else defaultValue.
        /// </summary>
        int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue);

        int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue);

        float GetAttributeFloatValue(string namespaceUri, string attribute, float defaultValue);
    }

    public partial class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message)
            : base(message)
        {
        }

        public AndroidRuntimeException(string message, System.Exception cause)
            : base(message, cause)
        {
        }
    }
}
