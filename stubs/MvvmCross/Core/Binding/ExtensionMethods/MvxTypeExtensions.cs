// Stands in for MvvmCross.Binding.ExtensionMethods of MvvmCross: value conversion to a property's type.
using System;
using System.Globalization;

namespace MvvmCross.Binding.ExtensionMethods
{
    public static class MvxTypeExtensions
    {
        /// <summary>
        /// The value made fit for a property of this type: null gives the type's default; strings,
        /// enums and IConvertible values are converted; anything else is returned as it is.
        /// </summary>
        public static object MakeSafeValue(this Type propertyType, object value)
        {
            if (value == null)
            {
                return propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null;
            }

            if (propertyType.IsInstanceOfType(value))
            {
                return value;
            }

            var type = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            try
            {
                if (type == typeof(string))
                {
                    return Convert.ToString(value, CultureInfo.CurrentCulture);
                }

                if (type.IsEnum)
                {
                    return value is string name ? Enum.Parse(type, name, true) : Enum.ToObject(type, value);
                }

                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                {
                    return Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
                }
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException
                || exception is OverflowException || exception is ArgumentException)
            {
            }

            return value;
        }
    }
}
