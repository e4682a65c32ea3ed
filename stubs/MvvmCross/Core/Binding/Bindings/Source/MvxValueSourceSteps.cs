// Stands in for MvvmCross's literal, converter and combiner source steps (MvvmCross.Binding.Bindings.SourceSteps).
using System;
using System.Globalization;
using System.Linq;
using MvvmCross.Converters;

namespace MvvmCross.Binding.Bindings.Source
{
    public sealed class MvxLiteralSourceStep : MvxSourceStep
    {
        private readonly object _value;

        public MvxLiteralSourceStep(object value) : base(Array.Empty<IMvxSourceStep>())
        {
            _value = value;
        }

        public override object GetValue()
        {
            return _value;
        }
    }

    /// <summary>
    /// converter.Convert(source, targetType, parameter); setting a value converts it back and
    /// sets the source.
    /// </summary>
    public sealed class MvxConverterSourceStep : MvxSourceStep
    {
        private readonly IMvxValueConverter _converter;
        private readonly Type _targetType;

        public MvxConverterSourceStep(IMvxValueConverter converter, Type targetType, IMvxSourceStep source, IMvxSourceStep parameter)
            : base(parameter == null ? new[] { source } : new[] { source, parameter })
        {
            _converter = converter;
            _targetType = targetType;
        }

        private object Parameter => InnerSteps.Count > 1 ? InnerSteps[1].GetValue() : null;

        public override object GetValue()
        {
            var value = InnerSteps[0].GetValue();
            return value == MvxBindingConstant.UnsetValue
                ? value
                : _converter.Convert(value, _targetType, Parameter, CultureInfo.CurrentCulture);
        }

        public override void SetValue(object value)
        {
            InnerSteps[0].SetValue(_converter.ConvertBack(value, typeof(object), Parameter, CultureInfo.CurrentCulture));
        }
    }

    /// <summary>
    /// Format('{0} of {1}', A, B): the first value is the format, the others its arguments; no
    /// value while any of them has none.
    /// </summary>
    public sealed class MvxFormatSourceStep : MvxSourceStep
    {
        public MvxFormatSourceStep(IMvxSourceStep[] arguments) : base(arguments)
        {
        }

        public override object GetValue()
        {
            var values = InnerSteps.Select(s => s.GetValue()).ToArray();
            if (values.Length == 0 || values.Contains(MvxBindingConstant.UnsetValue))
            {
                return MvxBindingConstant.UnsetValue;
            }

            return string.Format(CultureInfo.CurrentCulture, values[0]?.ToString() ?? string.Empty, values[1..]);
        }
    }
}
