/*
 * Turns a thumbnail URI string into a Bitmap decoded from the local file, falling back to the
 * project placeholder drawable whenever no bitmap results.
 */
using System;
using System.IO;
using Android.App;
using Android.Graphics;
using MvvmCross.Converters;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Converters
{
    public class ProjectCellThumbnailUrlToBitmapValueConverter : MvxValueConverter<string, Bitmap>
    {
        private const int PlaceholderDrawableId = Resource.Drawable.project_placeholder;

        protected override Bitmap Convert(string value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Bitmap bitmap = null;
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // Needs an absolute URI such as a file URI. A relative path makes the
                    // constructor throw, the empty catch swallows the exception, and the
                    // placeholder is returned.
                    var uri = new Uri(value);
                    if (System.IO.File.Exists(uri.LocalPath))
                    {
                        bitmap = BitmapFactory.DecodeFile(uri.LocalPath);
                    }
                }
            }
            catch { }

            return bitmap ?? BitmapFactory.DecodeResource(Application.Context.Resources, PlaceholderDrawableId);
        }
    }
}
