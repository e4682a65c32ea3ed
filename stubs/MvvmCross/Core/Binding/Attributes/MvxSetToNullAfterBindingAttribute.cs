// Stands in for MvvmCross.Binding.Attributes.MvxSetToNullAfterBindingAttribute of MvvmCross: a property reset to null when its binding ends.
using System;

namespace MvvmCross.Binding.Attributes
{
    /// <summary>
    /// When a property binding onto a property with this attribute is disposed, the property is
    /// set to null (so a list drops its items source).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MvxSetToNullAfterBindingAttribute : Attribute
    {
    }
}
