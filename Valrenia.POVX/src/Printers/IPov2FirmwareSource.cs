using System;
using System.IO;

namespace Valrenia.POVX.Printers
{
    /// <summary>
    /// POV2 specific firmware source.
    /// <para>It contains additional metadata used by POV2 firmware MiniDriver.
    /// At first glance it already might be available as a component of IFirmwareSource, but
    /// its meaning is too low-level.
    /// We hide details of POV2 related firmware format within this interface.</para>
    /// </summary>
    public interface IPov2FirmwareSource : IFirmwareSource, IDisposable
    {
        /// <summary>
        /// Gets the version of POV2 firmware.
        /// <para>This value might be displayed to the user.</para>
        /// </summary>
        int Version { get; }

        /// <summary>
        /// Offset to the content in the same place as it is stored in POV2 printer.
        /// </summary>
        int Offset { get; }

        /// <summary>
        /// Number of bytes of firmware content in UpdateData.
        /// </summary>
        long ContentLength { get; }

        /// <summary>
        /// Get the stream with firmware datat to be uploaded to POV2 printer.
        /// </summary>
        Stream UpdateData { get; }

    }
}
