// Stands in for Android.Annotation.TargetApiAttribute of Mono.Android: a lint marker.
using System;

namespace Android.Annotation
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed partial class TargetApiAttribute : Attribute
    {
        public int Value { get; set; }
    }
}
