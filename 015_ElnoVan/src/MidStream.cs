namespace ElnoVan
{
    using System;
    using System.IO;

    /// <summary>
    /// A view of another stream that begins at the position the other stream had when the view
    /// was made: position 0 here is that position there. Closing the view leaves the other
    /// stream open.
    /// </summary>
    public class MidStream : Stream
    {
        private readonly Stream m_stream;
        private readonly long m_start;

        public MidStream(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            m_stream = stream;
            // A stream that cannot seek gets a start of 0.
            m_start = stream.CanSeek ? stream.Position : 0;
        }

        public override bool CanRead { get { return m_stream.CanRead; } }
        public override bool CanSeek { get { return m_stream.CanSeek; } }
        public override bool CanWrite { get { return m_stream.CanWrite; } }
        /// <summary>
        /// A 100-byte stream wrapped at position 40 has a length of 60.
        /// </summary>
        public override long Length { get { return m_stream.Length - m_start; } }

        public override long Position
        {
            get { return m_stream.Position - m_start; }
            set { Seek(value, SeekOrigin.Begin); }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            long target;
            switch (origin)
            {
                case SeekOrigin.Begin: target = m_start + offset; break;
                // Every origin is turned into an absolute position in the wrapped stream and then
                // shifted back. With a start of 40, Seek(10, Begin) goes to 50 and returns 10.
                case SeekOrigin.Current: target = m_stream.Position + offset; break;
                default: target = m_stream.Length + offset; break;
            }
            // Positions before the start are refused, so the view never reaches bytes that precede
            // it.
            if (target < m_start)
                throw new IOException("Seek before the start of the stream.");
            return m_stream.Seek(target, SeekOrigin.Begin) - m_start;
        }

        public override void SetLength(long value)
        {
            m_stream.SetLength(m_start + value);
        }

        /// <summary>
        /// Read and Write pass through at the wrapped stream's current position.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            return m_stream.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            m_stream.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            m_stream.Flush();
        }
    }
}
