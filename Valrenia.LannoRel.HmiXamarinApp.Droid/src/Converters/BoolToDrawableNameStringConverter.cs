/*
 * Picks one of two drawable names by a bool from a '|'-separated converter parameter.
 */
using System;
using System.Globalization;
using Valrenia.LannoRel.HmiXamarinApp.Core.Enums;
using MvvmCross.Converters;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Converters
{
    public class BoolToDrawableNameStringConverter : MvxValueConverter<bool, string>
    {
        protected override string Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            var parameterValue = parameter as string;
            string drawableName = null;
            if (!string.IsNullOrEmpty(parameterValue))
            {
                // For the parameter "off|on", false yields "off" and true yields "on". True needs
                // at least one '|' so that names[1] exists. A null or empty parameter yields null.
                var names = parameterValue.Split('|');
                if (value)
                    drawableName = names[1];
                else
                    drawableName = names[0];
            }
            return drawableName;
        }
    }
}
