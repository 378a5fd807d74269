using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ElnoVan;
using System.Collections.ObjectModel;
using BRIROTO.DataModel.Serialization;
using System.Collections;

namespace BRIROTO.StdDrive.DPI.Config {
	/// <summary>
	/// A class used to hold configuration block data including the data
	/// and the block number.
	/// </summary>
	[Serializable]
	public class DpiConfigBlock {
		/// <summary>
		/// The number of bytes used in one configuration block read/write
		/// </summary>
		public const int RequiredDataLength = 64;
		/// <summary>
		/// The number of the block containing the data in this message.
		/// </summary>
		private ushort m_blockNumber;
		/// <summary>
		/// The data object being held by this message
		/// </summary>
		private List<byte> m_data;
		/// <summary>
		/// The read only wrapper for the data
		/// </summary>
		[NonSerialized]
		private ReadOnlyCollection<byte> m_roData;
		/// <summary>
		/// The number of the block containing the data in this message.
		/// </summary>
		public ushort BlockNumber {
			get { return m_blockNumber; }
		}
		/// <summary>
		/// The data object being held by this message
		/// </summary>
		public ReadOnlyCollection<byte> Data {
			get { return m_roData; }
		}

		/// <summary>
		/// Creates a configuration data block by copying one but with a new block number.
		/// </summary>
		/// <param name="block">The configuration block to copy</param>
		/// <param name="blockNumber">The number of the configuration block instance</param>
		public DpiConfigBlock(DpiConfigBlock block, ushort blockNumber) {
			m_blockNumber = blockNumber;
			// The data list is shared with the source block, not copied. This is only harmless
			// because neither block exposes the list for writing.
			m_data = block.m_data;
			m_roData = new ReadOnlyCollection<byte>(m_data);
		}
		/// <summary>
		/// Creates a configuration data processing block
		/// </summary>
		/// <param name="blockNumber">the block number of this configuration</param>
		/// <param name="data">the configuration over the block</param>
		public DpiConfigBlock(ushort blockNumber, IList<byte> data) {
			m_blockNumber = blockNumber;
			if(Object.ReferenceEquals(data, null))
				m_data = new List<byte>();
			else
				m_data = new List<byte>(data);
			// The wrapper is created before the length check, so a block with the wrong length is
			// never returned; the constructor throws instead.
			m_roData = new ReadOnlyCollection<byte>(m_data);
			// A null input becomes an empty list and therefore fails this check as well.
			if(m_data.Count != RequiredDataLength) 
				throw new ArgumentOutOfRangeException("data", "data must be a 64-byte array");
			
		}

		/// <summary>
		/// Creates a configuration block from data read out of the device
		/// </summary>
		/// <param name="data">the data to read</param>
		/// <param name="startIndex">the start location to read from</param>
		public DpiConfigBlock(byte[] data, int startIndex) {
			// Each block on the device is a 2-byte block number followed by 64 data bytes, so it
			// takes 66 bytes. For example, startIndex 10 needs data.Length of at least 76.
			int end = startIndex + RequiredDataLength + 2;
			if(data.Length < end) {
				throw new ArgumentException("data length must be long enough to get block data");
			}
			// The block number is read in machine byte order, matching how GetBytesToWrite writes
			// it.
			m_blockNumber = BitConverter.ToUInt16(data, startIndex);
			m_data = new List<byte>(RequiredDataLength);
			m_roData = new ReadOnlyCollection<byte>(m_data);
			for(int i = startIndex + 2; i < end; i++) {
				m_data.Add(data[i]);
			}
		}

		/// <summary>
		/// Fills in the read only data after the object is instantiated.
		/// </summary>
		/// <param name="sc">the streaming context (not used).</param>
		[System.Runtime.Serialization.OnDeserialized()]
		private void OnPostDeserialize(System.Runtime.Serialization.StreamingContext sc) {
			// The read-only wrapper is not serialized, so it must be rebuilt here or Data would be
			// null after deserialization.
			this.m_roData = new ReadOnlyCollection<byte>(this.m_data);
		}
		/// <summary>
		/// Gets the byte array to set the data on the DPI
		/// </summary>
		public byte[] GetBytesToWrite() {
			List<byte> bytes = new List<byte>(DpiConfigBlock.RequiredDataLength + 2);
			// This produces the same 66-byte layout that the byte[] constructor parses: the block
			// number first, then the data.
			bytes.AddRange(BitConverter.GetBytes(BlockNumber));
			bytes.AddRange(m_data);
			return bytes.ToArray();
		}

		/// <summary>
		/// Determines whether this is the same as another data block
		/// </summary>
		/// <param name="obj">the object to compare against</param>
		/// <returns>true if the objects are equal</returns>
		public override bool Equals(object obj) {
			DpiConfigBlock other = obj as DpiConfigBlock;
			if(Object.ReferenceEquals(other, null))
				return false;
			if(this.BlockNumber != other.BlockNumber)
				return false;
			// Every constructor guarantees exactly 64 data bytes, so indexing up to
			// RequiredDataLength is within range.
			for(int i = 0; i < RequiredDataLength; i++) {
				if(this.m_data[i] != other.m_data[i])
					return false;
			}
			return true;
		}

		/// <summary>
		/// Gets the hashcode for this type
		/// </summary>
		/// <returns>The hash code</returns>
		public override int GetHashCode() {
			// The hash covers the block number and the data, the same fields Equals compares, so
			// equal blocks produce equal hashes.
			return IntHashAlgorithm.GetHashCode(GetBytesToWrite());
		}

	}
}
