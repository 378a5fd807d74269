/*
 * Binary reader whose 16- and 32-bit unsigned reads pass through BigEndian.SwapUInt16 and
 * SwapUInt32; every other read comes from BinaryReader unchanged.
 */
using System;
using System.IO;

namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    /// <summary>
    /// Byte-swapping memory reader.
    /// </summary>
    public class OptimusReader : BinaryReader
    {
        #region Construction / Operations

        /// <summary>
        /// Reads from the given reader's BaseStream, so both readers share one stream position.
        /// </summary>
        public OptimusReader(BinaryReader reader)
            : base(reader.BaseStream)
        {
        }

        public OptimusReader(Stream reader)
            : base(reader)
        {
        }

        public override UInt32 ReadUInt32()
        {
            return BigEndian.SwapUInt32(base.ReadUInt32());
        }

        public override UInt16 ReadUInt16()
        {
            return BigEndian.SwapUInt16(base.ReadUInt16());
        }

        private BinaryReader BaseReader { get { return this; } }

        #endregion
    }


}
