using System;
using System.Collections.Generic;

namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    /// <summary>
    /// Byte-swapping memory writer.
    /// The buffer is updated as little endian.
    /// </summary>
    public class OptimusWriter
    {
        #region Construction / Operations

        /// <summary>
        /// Values written through this class are appended in byte order produced by BigEndian swap
        /// followed by BitConverter.
        /// </summary>
        public OptimusWriter()
        {
        }

        public void Add(UInt16 data)
        {
            // temp_ is shared scratch space, so instances must not be written from several threads
            // at once.
            Buffer.BlockCopy(BitConverter.GetBytes(BigEndian.SwapUInt16(data)), 0, temp_, 0, 2);
            buf_.Add(temp_[0]);
            buf_.Add(temp_[1]);
        }

        public void Add(byte data)
        {
            buf_.Add(data);
        }

        public void Add(UInt32 data)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(BigEndian.SwapUInt32(data)), 0, temp_, 0, 4);
            buf_.Add(temp_[0]);
            buf_.Add(temp_[1]);
            buf_.Add(temp_[2]);
            buf_.Add(temp_[3]);
        }

        /// <summary>
        /// Append a buffer to the end of this buffer.  The data in the given buffer is assumed
        /// to be true big endian.
        /// </summary>
        /// <param name="buf2"></param>
        public void AddRange(byte[] buf2)
        {
            // Bytes are appended unchanged, with no swapping.
            buf_.AddRange(buf2);
        }

        /// <summary>
        /// Get/Set a value in the buffer.  The index is into the little endian buffer.
        /// </summary>
        public byte this[int i]
        {
            get
            {
                return buf_[i];
            }
            set
            {
                buf_[i] = value;
            }
        }

        /// <summary>
        /// Populate a little-endian value into the buffer in the proper endian format.
        /// The index is in terms of the little endian buffer, and the value will assume
        /// units of bytes.  Because this is an optimus file, the endian conversion assumes
        /// words.
        /// </summary>
        public void Fixup(int index, ushort littleEndianVal)
        {
            // The index must leave room for two bytes; otherwise this throws OverflowException
            // rather than growing the buffer.
            if (index < buf_.Count - 1)
            {
                // The byte value is converted to a count of 16-bit words. Example: 10 is stored as
                // 5, and an odd value loses its last byte.
                littleEndianVal /= 2;
                Buffer.BlockCopy(BitConverter.GetBytes(BigEndian.SwapUInt16(littleEndianVal)), 0, temp_, 0, 2);
                buf_[index] = temp_[0];
                buf_[index + 1] = temp_[1];
            }
            else
            {
                throw new OverflowException();
            }
        }

        public int Count
        {
            get { return buf_.Count; }
        }

        public byte[] Data
        {
            // Returns a new array each call, so changes to it do not reach the buffer.
            get { return buf_.ToArray(); }
        }

        #endregion

        /// <summary>
        /// Buffer is maintained in little endian format.
        /// </summary>
        private List<byte> buf_ = new List<byte>();

        /// <summary>
        /// Four bytes, enough for the largest value written, a UInt32.
        /// </summary>
        private byte[] temp_ = new byte[4];
    }


}
