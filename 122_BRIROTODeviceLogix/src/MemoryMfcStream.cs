namespace BRIROTO.DeviceLogix
{
    using System;
    using System.IO;
    using ElnoVan;
    using STATSTG = System.Runtime.InteropServices.ComTypes.STATSTG;

    /// <summary>
    /// A stream on memory, given by CreateStreamOnHGlobal where ole32 is not there.
    /// </summary>
    internal sealed class MemoryMfcStream : IMfcStream
    {
        private readonly MemoryStream m_stream = new MemoryStream();

        public void Read(byte[] pv, uint cb, out uint pcbRead)
        {
            // A cb above int.MaxValue turns negative on the cast, and MemoryStream.Read throws.
            pcbRead = (uint)m_stream.Read(pv, 0, (int)cb);
        }

        public void Write(byte[] pv, uint cb, out uint pcbWritten)
        {
            m_stream.Write(pv, 0, (int)cb);
            // MemoryStream.Write either writes all the bytes or throws, so cb is reported as
            // written.
            pcbWritten = cb;
        }

        public void Seek(long dlibMove, SeekOrigin dwOrigin, out ulong plibNewPosition)
        {
            plibNewPosition = (ulong)m_stream.Seek(dlibMove, dwOrigin);
        }

        public void SetSize(ulong libNewSize)
        {
            m_stream.SetLength((long)libNewSize);
        }

        public void CopyTo(IMfcStream pstm, ulong cb, out ulong pcbRead, out ulong pcbWritten)
        {
            // The buffer is capped at what lies past the current position. With 100 bytes left and
            // cb 1000, 100 bytes are copied.
            byte[] buffer = new byte[Math.Min(cb, (ulong)(m_stream.Length - m_stream.Position))];
            uint read;
            Read(buffer, (uint)buffer.Length, out read);
            uint written;
            pstm.Write(buffer, read, out written);
            pcbRead = read;
            pcbWritten = written;
        }

        /// <summary>
        /// Writes land in memory at once, so Commit and Revert change nothing.
        /// </summary>
        public void Commit(uint grfCommitFlags)
        {
        }

        public void Revert()
        {
        }

        public void LockRegion(ulong libOffset, ulong cb, uint dwLockType)
        {
        }

        public void UnlockRegion(ulong libOffset, ulong cb, uint dwLockType)
        {
        }

        public void Stat(out STATSTG pstatstg, uint grfStatFlag)
        {
            // Type 2 is STGTY_STREAM. Only type and size are filled, whatever grfStatFlag asks
            // for.
            pstatstg = new STATSTG { type = 2, cbSize = m_stream.Length };
        }

        public void Clone(out IMfcStream ppstm)
        {
            throw new NotSupportedException();
        }
    }
}
