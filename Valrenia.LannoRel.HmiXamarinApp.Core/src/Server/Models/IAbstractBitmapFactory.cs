using System.IO;
using Valrenia.POVX.Printers.Print;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Server.Models
{
    /// <summary>
    /// Decodes images into the printers' bitmaps.
    /// </summary>
    public interface IAbstractBitmapFactory
    {
        AbstractBitmap FromBytes(byte[] bitmapBytes);

        AbstractBitmap FromStream(Stream bitmapStream);
    }
}
