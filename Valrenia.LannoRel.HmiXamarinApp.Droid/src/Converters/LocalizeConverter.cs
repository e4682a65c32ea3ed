/*
 * Looks up localized text, using the bound string as the key and the converter parameter as the
 * text source name.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.Localization;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Converters
{
    public class LocalizeConverter : MvxValueConverter<string>
    {
        protected override object Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be non-null. A new language binder is built for each conversion.
            var languageName = parameter.ToString();
            var languageBinder = new MvxLanguageBinder(null, languageName);

            var clave = value.ToString();
            var text = languageBinder.GetText(clave);

            return text;
        }
    }
}
