/*
 * Maps a selected flag to a typeface style, Bold when true and Normal when false, for use with
 * TextViewTextStyleBinding to emphasise the selected item.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;
using Android.Graphics;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Converters
{
    public sealed class SelectedToBoldConverter : MvxValueConverter<bool, TypefaceStyle>
    {
        protected override TypefaceStyle Convert(bool isSelected, Type targetType, object parameter, CultureInfo culture)
        {
            if (!isSelected)
            {
                return TypefaceStyle.Normal;
            }
            else
            {
                return TypefaceStyle.Bold;
            }
        }
    }
}
