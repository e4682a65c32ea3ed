/*
 * Reads a 16-byte big-endian header from a firmware stream, checks its marker and leaves the
 * stream at the data offset, then wraps it with the header's version, offset and content length. A
 * seekable stream jumps straight to the offset, while any other stream reads and discards the
 * bytes between header and data. The returned source owns the stream.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Valrenia.POVX.Printers.Firmware
{
    public class Pov2FirmwareSourceFactory : IFirmwareSourceFactory
    {
        const int HeaderLength = 16;

        public async Task<IFirmwareSource> FromStreamAsync(Stream stream)
        {
            var buf = new byte[HeaderLength];

            // A stream that ends before the whole header is reported as too short.
            if (HeaderLength != await stream.ReadAtLeastAsync(buf, HeaderLength, throwOnEndOfStream: false))
            {
                throw new EndOfStreamException("POV2 firmware file is too short: " + stream.Length);
            }

            // Big-endian header: bytes 0-1 hold 1, 2-5 the data offset, 6-9 the content length,
            // 14-15 the version; bytes 10-13 are not read.
            var header = ToInt16(buf, 0);
            if (header != 1)
            {
                throw new Exception("POV2 firmware file has incorrect header");
            }

            var offset = ToInt32(buf, 2);
            var contentLength = ToInt32(buf, 6);
            var version = ToInt16(buf, 14);


            if (stream.CanSeek)
            {
                // Seeking from the beginning uses the absolute offset, so the bytes already read
                // for the header do not matter here.
                stream.Seek(offset, SeekOrigin.Begin);
            }
            else
            {
                // The 16 header bytes are already consumed, so only offset minus 16 is skipped,
                // e.g. offset 64 skips 48 bytes.
                if (offset > HeaderLength)
                {
                    var toSkip = offset - HeaderLength;
                    // The skipped bytes go into a throwaway buffer; with throwOnEndOfStream false,
                    // a stream that ends inside the gap returns without an error.
                    await stream.ReadAtLeastAsync(new byte[toSkip], toSkip, throwOnEndOfStream: false);
                }
            }

            return new Pov2FirmwareSource(stream, version, offset, contentLength);
        }

        private static short ToInt16(byte[] buf, int i)
        {
            // High byte first, e.g. 0x01, 0x02 gives 0x0102 = 258; the short cast makes values
            // above 0x7FFF negative.
            return (short)((buf[i++] << 8) | buf[i]);
        }

        private static int ToInt32(byte[] buf, int i)
        {
            // Same byte order over four bytes, e.g. 00 00 00 40 gives 64; a first byte of 0x80 or
            // more gives a negative int.
            return (buf[i++] << 24) | (buf[i++] << 16) | (buf[i++] << 8) | buf[i];
        }

        /// <summary>
        /// Owns the stream: disposing the source disposes UpdateData.
        /// </summary>
        private class Pov2FirmwareSource : IPov2FirmwareSource
        {
            public int Version { get; }
            public int Offset { get; }
            public long ContentLength { get; }

            public Stream UpdateData { get; private set; }

            public Pov2FirmwareSource(Stream stream, int version, int offset, int contentLength)
            {
                UpdateData = stream;
                Version = version;
                Offset = offset;
                ContentLength = contentLength;
            }


            #region IDisposable Support
            private bool disposedValue = false;

            /// <summary>
            /// disposedValue makes repeated Dispose calls do nothing, and the stream is disposed
            /// only when disposing is true.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        UpdateData.Dispose();
                    }

                    disposedValue = true;
                }
            }


            public void Dispose()
            {
                Dispose(true);

            }
            #endregion

        }
    }
}
