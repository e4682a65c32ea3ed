// Stands in for Java.Interop.ExportAttribute of Mono.Android.Export: marks a method that Java (here: a WebView page) may call by name.
using System;

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed partial class ExportAttribute : Attribute
    {
        public ExportAttribute()
        {
        }

        public ExportAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The Java name; the method's own name when not given.
        /// </summary>
        public string Name { get; }
    }
}
