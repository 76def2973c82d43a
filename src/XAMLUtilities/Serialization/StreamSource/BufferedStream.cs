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
            InnerStream.Read(Buffer = new byte[bufferSize], 0, bufferSize);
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
                if (Buffer == null)
                {
                    InnerStream.Position = value;
                }
                position = value;
            }
        }
    }
}
