// Stands in for Android.Runtime of Mono.Android: the attribute and resource hook the generated code uses.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed partial class GeneratedEnumAttribute : Attribute
    {
    }

    public static partial class ResourceIdManager
    {
        /// <summary>
        /// Resource ids are final as generated; there is nothing to update.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
