// Stands in for MvvmCross.IoC.MvxConditionalConventionalAttribute of MvvmCross: a condition on a conventionally found type.
using System;

namespace MvvmCross.IoC
{
    /// <summary>
    /// A type marked with attributes of this kind is used only while all their conditions hold
    /// (the view lookup skips it otherwise).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public abstract class MvxConditionalConventionalAttribute : Attribute
    {
        public abstract bool IsConditionSatisfied { get; }
    }
}
