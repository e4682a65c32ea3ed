/*
 * Builds firmware files in memory and checks that the POV2 firmware source factory reads their
 * header: header code, content offset, content length and version. After parsing, the stream must
 * be left at the first content byte, for both seekable and forward-only streams. A wrong header
 * code or a file shorter than the header must be rejected.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Valrenia.POVX.TestDriver.Printers;
using Xunit;

namespace Valrenia.POVX.Printers.Tests
{
    public class FirmwareTests
    {
        /// <summary>Hides Seek, like a download stream.</summary>
        private sealed class ForwardOnlyStream : MemoryStream
        {
            public ForwardOnlyStream(byte[] data) : base(data) { }
            /// <summary>
            /// Only CanSeek is overridden, so the stream reports itself unseekable while its data
            /// stays the same.
            /// </summary>
            public override bool CanSeek => false;
        }

        /// <summary>
        /// Layout: bytes 0-1 header code, 2-5 offset, 6-9 content length, 14-15 version, all
        /// big-endian, with the content at offset. The other header bytes and any gap stay zero.
        /// For offset 40 and 5 content bytes the file is 45 bytes long.
        /// </summary>
        private static byte[] FirmwareFile(short header, int offset, byte[] content, short version)
        {
            var file = new byte[offset + content.Length];
            file[0] = (byte)(header >> 8); file[1] = (byte)header;
            // Reversing the BitConverter output gives big-endian order on a little-endian host.
            BitConverter.GetBytes(offset).Reverse().ToArray().CopyTo(file, 2);
            BitConverter.GetBytes(content.Length).Reverse().ToArray().CopyTo(file, 6);
            file[14] = (byte)(version >> 8); file[15] = (byte)version;
            content.CopyTo(file, offset);
            return file;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task HeaderGivesVersionAndLeavesStreamAtContent(bool seekable)
        {
            var content = new byte[] { 0xCA, 0xFE, 0xBA, 0xBE, 5 };
            // Version 261 is 0x0105, so bytes 14 and 15 hold 1 and 5; the offset of 40 leaves a
            // zero gap between the header and the content.
            var file = FirmwareFile(1, 40, content, 261);
            Stream stream = seekable ? new MemoryStream(file) : new ForwardOnlyStream(file);
            var family = (IPov2PrinterFamily)new TestPrinter("TestPrinter F1", "F1:00").PrinterFamily;

            using var source = (IPov2FirmwareSource)await family.FirmwareSourceFactory.FromStreamAsync(stream);

            // ContentLength is a long, hence 5L in the tuple.
            Assert.Equal((261, 40, 5L), (source.Version, source.Offset, source.ContentLength));
            var rest = new byte[content.Length];
            // ReadExactly proves the stream sits exactly at the offset: a wrong position would
            // yield zero gap bytes or run past the end.
            source.UpdateData.ReadExactly(rest);
            Assert.Equal(content, rest);
        }

        [Fact]
        public async Task WrongHeaderOrShortFileIsRejected()
        {
            var factory = new Firmware.Pov2FirmwareSourceFactory();
            // Header code 2 fails; Assert.ThrowsAsync<Exception> in xUnit requires the exact type
            // Exception, not a subclass.
            await Assert.ThrowsAsync<Exception>(() => factory.FromStreamAsync(new MemoryStream(FirmwareFile(2, 16, new byte[1], 1))));
            // Ten bytes are shorter than the 16-byte header, so reading it ends the stream early.
            await Assert.ThrowsAsync<EndOfStreamException>(() => factory.FromStreamAsync(new MemoryStream(new byte[10])));
        }
    }
}
