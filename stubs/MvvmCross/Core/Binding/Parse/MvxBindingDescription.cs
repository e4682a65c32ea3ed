// Stands in for MvvmCross's parsed binding descriptions (MvvmCross.Binding.Parse): one "Target Source" binding as data.
using System.Collections.Generic;
using MvvmCross.Converters;

namespace MvvmCross.Binding.Parse
{
    public abstract class MvxSourceDescription
    {
    }

    /// <summary>
    /// A dotted property path from the data context; "" is the data context itself.
    /// </summary>
    public sealed class MvxPathSourceDescription : MvxSourceDescription
    {
        public MvxPathSourceDescription(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public sealed class MvxLiteralSourceDescription : MvxSourceDescription
    {
        public MvxLiteralSourceDescription(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    /// <summary>
    /// Format(format, values...) or a value converter Name(source[, parameter]).
    /// </summary>
    public sealed class MvxFunctionSourceDescription : MvxSourceDescription
    {
        public MvxFunctionSourceDescription(string name, IReadOnlyList<MvxSourceDescription> arguments)
        {
            Name = name;
            Arguments = arguments;
        }

        public string Name { get; }

        public IReadOnlyList<MvxSourceDescription> Arguments { get; }
    }

    public sealed class MvxBindingDescription
    {
        /// <summary>The target property or event; null takes the target type's default name.</summary>
        public string TargetName { get; set; }

        public MvxSourceDescription Source { get; set; }

        public MvxBindingMode Mode { get; set; }

        /// <summary>Given to the target when the source has no value; UnsetValue means none.</summary>
        public object FallbackValue { get; set; } = MvxBindingConstant.UnsetValue;
    }
}
