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
        private const int WarningDrawableId = 2131165298;
        private const int ErrorDrawableId = 2131165293;
        private const int CorrectDrawableId = 2131165498;

        protected override int Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((AlertViewIcon)value)
            {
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
