/*
 * Converts an integer AlertViewIcon value from a binding into one of three drawable resource ids,
 * the warning, error or correct icon.
 */
using System;
using System.Globalization;
using Android.Widget;
using Valrenia.LannoRel.HmiXamarinApp.Core.Enums;
using MvvmCross.Converters;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Converters
{
    /// <summary>
    /// Maps an AlertViewIcon value to a drawable resource id.
    /// </summary>
    public class PrinterUpdateAlertIconConverter : MvxValueConverter<int, int>
    {
        private const int WarningDrawableId = Resource.Drawable.ic_alert_warning;
        private const int ErrorDrawableId = Resource.Drawable.ic_alert_error;
        private const int CorrectDrawableId = Resource.Drawable.ic_alert_correct;

        protected override int Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            // The int is cast to AlertViewIcon without a range check, so any number that matches
            // none of the three cases below, including an undefined enum value, reaches the
            // default branch.
            switch ((AlertViewIcon)value)
            {
                // Each named case returns its drawable id held in the constants above.
                case AlertViewIcon.WARNING:
                    return WarningDrawableId;
                case AlertViewIcon.ERROR:
                    return ErrorDrawableId;
                case AlertViewIcon.CORRECT:
                    return CorrectDrawableId;
                default:
                    // Unknown values return -1, which is not a valid resource id.
                    return -1;
            }
        }
    }
}
