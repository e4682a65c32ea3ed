// Stands in for MvvmCross.Platforms.Android.Presenters.Attributes.MvxActivityPresentationAttribute of MvvmCross: the view is shown as an activity of its own.
using System;

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    /// <summary>
    /// An activity view without any presentation attribute is presented the same way.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class MvxActivityPresentationAttribute : Attribute
    {
    }
}
