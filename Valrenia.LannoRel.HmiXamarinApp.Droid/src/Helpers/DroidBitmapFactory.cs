/*
 * Turns encoded image data, from a byte array or a stream, into bitmaps for the printing library.
 * It decodes with Android BitmapFactory and wraps the result in LanrotorAndroidBitmap.
 */
using Android.Graphics;
using Valrenia.LannoRel.HmiXamarinApp.Core.Server.Models;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Print;
using System.IO;
using LanroTor.Droid.Labels;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Helpers
{
    public class DroidBitmapFactory : IAbstractBitmapFactory
    {
        public AbstractBitmap FromBytes(byte[] bitmapBytes)
        {
            // RGB_565 uses 2 bytes per pixel and has no alpha. A 1000x500 image takes about 1 MB
            // instead of 2 MB with ARGB_8888.
            var decodeOptions = new BitmapFactory.Options { InPreferredConfig = Bitmap.Config.Rgb565 };
            var bitmap = BitmapFactory.DecodeByteArray(bitmapBytes, 0, bitmapBytes.Length, decodeOptions);
            PLog.VTM($"Decoded bitmap: {bitmap.Width}x{bitmap.Height} [{bitmap.GetConfig()}]");
            return new LanrotorAndroidBitmap(bitmap);
        }

        public AbstractBitmap FromStream(Stream bitmapStream)
        {
            // Stream input is decoded with default options and is not logged.
            return new LanrotorAndroidBitmap(BitmapFactory.DecodeStream(bitmapStream));
        }
    }
}
