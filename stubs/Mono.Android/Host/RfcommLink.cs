// Stands in for the air between the phone and a classic device: one RFCOMM connection, a byte stream from the phone to the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace AndroidHost.Radio
{
    public sealed class RfcommLink
    {
        private readonly ByteChannel toDevice = new ByteChannel();

        internal RfcommLink(SimulatedClassicDevice device)
        {
            Device = device;
        }

        public SimulatedClassicDevice Device { get; }

        public bool IsClosed { get; private set; }

        /// <summary>
        /// What the phone wrote, for the device to read.
        /// </summary>
        public Stream DeviceInput => toDevice;

        internal Stream HostOutput => toDevice;

        public void Close()
        {
            IsClosed = true;
            toDevice.Complete();
        }

        /// <summary>
        /// One direction of the link: writes queue bytes, reads wait for them and end at 0 once
        /// the link is closed.
        /// </summary>
        private sealed class ByteChannel : Stream
        {
            private readonly Queue<byte> buffer = new Queue<byte>();
            private bool completed;

            public void Complete()
            {
                lock (buffer)
                {
                    completed = true;
                    Monitor.PulseAll(buffer);
                }
            }

            public override int Read(byte[] target, int offset, int count)
            {
                lock (buffer)
                {
                    while (buffer.Count == 0 && !completed)
                    {
                        Monitor.Wait(buffer);
                    }
                    int n = 0;
                    while (n < count && buffer.Count > 0)
                    {
                        target[offset + n++] = buffer.Dequeue();
                    }
                    return n;
                }
            }

            public override void Write(byte[] source, int offset, int count)
            {
                lock (buffer)
                {
                    if (completed)
                    {
                        throw new IOException("Broken pipe");
                    }
                    for (int i = 0; i < count; i++)
                    {
                        buffer.Enqueue(source[offset + i]);
                    }
                    Monitor.PulseAll(buffer);
                }
            }

            public override void Flush()
            {
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
