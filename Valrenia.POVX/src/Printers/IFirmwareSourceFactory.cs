using System.IO;
using System.Threading.Tasks;

namespace Valrenia.POVX.Printers
{
    /// <summary>
    /// Factory for instantiating IFirmwareSource from different sources.
    /// </summary>
    public interface IFirmwareSourceFactory
    {

        /// <summary>
        /// Instantiates factory from zip archive which is stored in a stream.
        /// </summary>
        /// <param name="stream">zip archive with LanroTor firmware</param>
        Task<IFirmwareSource> FromStreamAsync(Stream stream);

    }
}
