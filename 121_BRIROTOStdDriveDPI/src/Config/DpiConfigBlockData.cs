using System;
using System.Collections.Generic;
using System.Linq;
using ElnoVan;
using BRIROTO.DataModel.Serialization;
using System.Collections.ObjectModel;

namespace BRIROTO.StdDrive.DPI.Config {
    /// <summary>
    /// The configuration sent by a DPI is made up of blocks.
    /// This class is used to aggregate a collection of those blocks
    /// </summary>
    [Serializable]
    public class DpiConfigBlockData {
        /// <summary>
        /// The list of configuration blocks
        /// </summary>
        private List<DpiConfigBlock> m_blocks;
        /// <summary>
        /// The read only wrapper for the blocks
        /// </summary>
        [NonSerialized]
        private ReadOnlyCollection<DpiConfigBlock> m_roBlocks;
        /// <summary>
        /// The list of configuration blocks
        /// </summary>
        public ReadOnlyCollection<DpiConfigBlock> Blocks {
            get { return m_roBlocks; }
        }
        /// <summary>
        /// Creates a new configuration message block processor
        /// </summary>
        /// <param name="blocks">the configuration blocks satisfied by this object</param>
        public DpiConfigBlockData(IList<DpiConfigBlock> blocks) {
            // The input list is copied, so later changes to the caller's list do not reach this
            // object. The blocks themselves are shared, not copied.
            m_blocks = new List<DpiConfigBlock>(blocks);
            m_roBlocks = new ReadOnlyCollection<DpiConfigBlock>(m_blocks);
            // Block numbers are ushort, so list index i must fit in 0 to 65535 for the renumbering
            // below.
            if(m_blocks.Count > ushort.MaxValue)
                throw new ArgumentOutOfRangeException("blocks", "there can not be more than 65535 blocks!");
            for(int i = 0; i < m_blocks.Count; i++) {
                // Each block is renumbered to its list position, so blocks[i].BlockNumber equals
                // i. Null entries are kept as they are.
                if(!Object.ReferenceEquals(m_blocks[i], null) && m_blocks[i].BlockNumber != i)
                    m_blocks[i] = new DpiConfigBlock(m_blocks[i], (ushort)i);
            }
        }

        /// <summary>
        /// Creates a new configuration message block processor from the typical data
        /// read from the device.
        /// </summary>
        /// <param name="data">The data read from the device</param>
        /// <param name="startIndex">Thr index to start looking for the data</param>
        /// <param name="numberOfBlocks">the number of blocks to process</param>
        public DpiConfigBlockData(byte[] data, int startIndex, int numberOfBlocks) {
            // Each block takes 66 bytes, so 3 blocks starting at index 4 need at least 4 + 198 =
            // 202 bytes.
            if(data.Length < startIndex + numberOfBlocks * (DpiConfigBlock.RequiredDataLength + 2))
                throw new ArgumentException("data length must be long enough to get all of the block data");
            m_blocks = new List<DpiConfigBlock>();
            m_roBlocks = new ReadOnlyCollection<DpiConfigBlock>(m_blocks);
            for(int i = 0; i < numberOfBlocks; i++) {
                // Block numbers here are taken from the device data, not from the position in the
                // list.
                m_blocks.Add(new DpiConfigBlock(data, startIndex + (i * (DpiConfigBlock.RequiredDataLength + 2))));
            }
        }

        /// <summary>
        /// Fills in the read only data after the object is instantiated.
        /// </summary>
        /// <param name="sc">the streaming context (not used).</param>
        [System.Runtime.Serialization.OnDeserialized()]
        private void OnPostDeserialize(System.Runtime.Serialization.StreamingContext sc) {
            // The read-only wrapper is not serialized and is rebuilt here after deserialization.
            this.m_roBlocks = new ReadOnlyCollection<DpiConfigBlock>(this.m_blocks);
        }

        /// <summary>
        /// Gets the hash code for this configuration data
        /// </summary>
        /// <returns>the hash code</returns>
        public override int GetHashCode() {
            return IntHashAlgorithm.GetHashCode(m_blocks);
        }
        /// <summary>
        /// Determines if two objects are equal in value.
        /// </summary>
        /// <param name="obj">the other object to compare against</param>
        /// <returns>true if the objects are equal</returns>
        public override bool Equals(object obj) {
            DpiConfigBlockData blockData = obj as DpiConfigBlockData;
            if(Object.ReferenceEquals(blockData, null)) {
                return false;
            }
            if(this.m_blocks.Count != blockData.m_blocks.Count) {
                // This line is reached only when the counts differ, so it always returns false.
                return this.m_blocks.Count == blockData.m_blocks.Count;
            }
            // Blocks are compared in order, position by position, which relies on their Equals
            // method comparing block number and data.
            for(int i = 0; i < m_blocks.Count; i++) {
                if(!this.m_blocks[i].Equals(blockData.m_blocks[i]))
                    return false;
            }
            return true;
        }
    }
}
