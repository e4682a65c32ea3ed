// Stands in for MvvmCross.Converters (IMvxValueConverter, MvxValueConverter, MvxValueConverter<..>, MvxBindingConstant) of MvvmCross: binding value converters.
using System;
using System.Globalization;
using MvvmCross.Binding.ExtensionMethods;

namespace MvvmCross.Converters
{
    public static class MvxBindingConstant
    {
        /// <summary>
        /// "No value": a binding leaves its target (or, converting back, its source) as it is, or
        /// uses its FallbackValue.
        /// </summary>
        public static readonly object UnsetValue = new object();
    }

    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// A direction a converter does not override gives MvxBindingConstant.UnsetValue.
    /// </summary>
    public abstract class MvxValueConverter : IMvxValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return MvxBindingConstant.UnsetValue;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return MvxBindingConstant.UnsetValue;
        }
    }

    /// <summary>
    /// The source value arrives as TFrom (null as default(TFrom), convertible values converted).
    /// </summary>
    public abstract class MvxValueConverter<TFrom> : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert((TFrom)typeof(TFrom).MakeSafeValue(value), targetType, parameter, culture);
        }

        protected virtual object Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
        {
            return MvxBindingConstant.UnsetValue;
        }
    }

    public abstract class MvxValueConverter<TFrom, TTo> : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert((TFrom)typeof(TFrom).MakeSafeValue(value), targetType, parameter, culture);
        }

        protected abstract TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture);
    }
}
