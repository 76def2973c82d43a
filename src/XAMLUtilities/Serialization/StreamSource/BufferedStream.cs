/*
 * Wraps a stream and reads up to bufferSize bytes from its start during construction. Reads are
 * served from that in-memory prefix until the local position passes its end; after that they fall
 * through to the inner stream.
 */
using System;
using System.IO;

namespace AlviVik.XAMLUtilities
{
    public class BufferedStream : WrapperStream
    {
        private long position;

        public BufferedStream(int bufferSize, Stream innerStream)
            : base(innerStream)
        {
            var buffer = new byte[bufferSize];
            // With throwOnEndOfStream false, a short stream returns fewer bytes. The range slice
            // trims Buffer to the bytes actually read.
            Buffer = buffer[..InnerStream.ReadAtLeast(buffer, bufferSize, false)];
        }

        public byte[] Buffer { get; set; }

        public override long Position
        {
            get
            {
                if (Buffer == null)
                    return InnerStream.Position;
                return position;
            }
            set
            {
                // While a Buffer exists, setting Position only moves the local cursor; the inner
                // stream keeps its own position.
                if (Buffer == null)
                {
                    InnerStream.Position = value;
                }
                position = value;
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (Buffer == null || position >= Buffer.Length)
                count = base.Read(buffer, offset, count);
            else
            {
                // Copies no more than the bytes left in Buffer. For example, with a 10-byte
                // Buffer, position 8 and count 5, only 2 bytes are copied.
                count = (int)Math.Min(count, Buffer.Length - position);
                Array.Copy(Buffer, position, buffer, offset, count);
            }
            position += count;
            return count;
        }
    }
}
