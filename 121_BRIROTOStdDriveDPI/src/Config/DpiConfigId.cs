using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ElnoVan;
using BRIROTO.Comm.Message;

namespace BRIROTO.StdDrive.DPI.Config {
	/// <summary>
	/// A class used to hold information about a DPI Configuration class, instance, attribute 
	/// </summary>
	public struct DpiConfigId: IComparable<DpiConfigId>, IEquatable<DpiConfigId>, IComparable {
		/// <summary>
		/// The class byte that is the fence post for the start of a set of configurations
		/// </summary>
		public const byte FenceClass = 0x1E;
		/// <summary>
		/// The instance number that is the fence post for the start of a set of configurations
		/// </summary>
		public const ushort FenceInstance = 0x0;
		/// <summary>
		/// The attribute byte that is the fence post for the start of a set of configurations
		/// </summary>
		public const byte FenceAttribute = 0xFE;
		/// <summary>
		/// The attribute byte that is the fence post for the end of a set of configurations
		/// </summary>
		public const byte FenceEndAttribute = 0xFF;
		/// <summary>
		/// The class number for this configuration data
		/// </summary>
		private byte m_classNumber;
		/// <summary>
		/// The instance number for this configuration data
		/// </summary>
		private ushort m_instanceNumber;
		/// <summary>
		/// The attribute number for this configuration data
		/// </summary>
		private byte m_attributeNumber;

		/// <summary>
		/// Creates a new configuration id from a class instance and attribute
		/// </summary>
		/// <param name="classNumber">the class this is a part of</param>
		/// <param name="instanceNumber">the instance number of the class</param>
		/// <param name="attributeNumber">the attribute number of this configuration</param>
		public DpiConfigId(byte classNumber, ushort instanceNumber, byte attributeNumber) {
			m_classNumber = classNumber;
			m_instanceNumber = instanceNumber;
			m_attributeNumber = attributeNumber;
		}

		/// <summary>
		/// Explicitly casts a message to a configuration id
		/// </summary>
		/// <param name="message">the message to convert to a configuration Id</param>
		public static explicit operator DpiConfigId(DpiMessage message) {
			DpiConfigId configId = new DpiConfigId(message.ClassNumber, message.InstanceNumber, message.AttributeNumber);
			return configId;
		}

		/// <summary>
		/// the class this configuration is part of
		/// </summary>
		public byte ClassNumber {
			get { return m_classNumber; }
		}

		/// <summary>
		/// the instance of the class this configuration is a part of
		/// </summary>
		public ushort InstanceNumber {
			get { return m_instanceNumber; }
		}

		/// <summary>
		/// the attribute number of this configuration
		/// </summary>
		public byte AttributeNumber {
			get { return m_attributeNumber; }
		}
		/// <summary>
		/// Compares this data against another
		/// </summary>
		/// <param name="other">the data to compare against</param>
		/// <returns>
		/// less than zero if this is earlier in the configuration order
		/// zero if equivalent
		/// greater than zero if this is later in the configuration order
		/// </returns>
		public int CompareTo(DpiConfigId other) {
			// The ordering is class, then attribute, then instance, so every instance of one
			// attribute sits together. That grouping lets IsNextInstance find runs of consecutive
			// instances in a sorted list.
			if(ClassNumber != other.ClassNumber)
				return ClassNumber.CompareTo(other.ClassNumber);
			if(AttributeNumber != other.AttributeNumber)
				return AttributeNumber.CompareTo(other.AttributeNumber);
			// For example, 5-1-2 sorts before 5-0-3 because attribute 2 is lower than attribute 3,
			// even though instance 1 is higher than instance 0.
			return InstanceNumber.CompareTo(other.InstanceNumber);
		}
		/// <summary>
		/// Are these two DPI Configuration ids equal?
		/// </summary>
		/// <param name="other">the other id to compare against</param>
		/// <returns>true if this and the other id are equal</returns>
		public bool Equals(DpiConfigId other) {
			return this.ClassNumber == other.ClassNumber
				&& this.InstanceNumber == other.InstanceNumber
				&& this.AttributeNumber == other.AttributeNumber;
		}

		/// <summary>
		/// Compares this data against another
		/// </summary>
		/// <param name="obj">the configuration id to compare against</param>
		/// <returns>
		/// less than zero if this is earlier in the configuration order
		/// zero if equivalent
		/// greater than zero if this is later in the configuration order
		/// </returns>
		public int CompareTo(object obj) {
			if(obj is DpiConfigId)
				return CompareTo((DpiConfigId)obj);
			// Any object that is not a DpiConfigId, null included, sorts before this id.
			return -1;
		}

		/// <summary>
		/// Are these two DPI Configuration ids equal?
		/// </summary>
		/// <param name="obj">the other id to compare against</param>
		/// <returns>true if these are equivalent</returns>
		public override bool Equals(object obj) {
			return obj is DpiConfigId && Equals((DpiConfigId)obj);
		}

		/// <summary>
		/// Gets the hash code for this configuration id
		/// </summary>
		public override int GetHashCode() {
			return IntHashAlgorithm.GetHashCode(ClassNumber, InstanceNumber, AttributeNumber);
		}

		/// <summary>
		/// Gets a value indicating whether this attribute data should be sent
		/// as a new part of a large download to the DPI
		/// </summary>
		/// <param name="previous">the previous attribute Id</param>
		/// <returns>true if this is a new or non-sequential set of attributes</returns>
		public bool IsNextInstance(DpiConfigId previous) {
			// The instance comparison is done in int, so an instance of 0xFFFF never counts as
			// following anything, and no wraparound to 0 occurs.
			return ClassNumber == previous.ClassNumber
				&& InstanceNumber == previous.InstanceNumber + 1
				&& AttributeNumber == previous.AttributeNumber;
		}

		/// <summary>
		/// Gets the bytes that need to be added to the start of the data being sent based on
		/// where this configuration is located
		/// </summary>
		/// <param name="previousId">the previous configuration ID</param>
		/// <returns>a list of bytes to send as this part</returns>
		public List<byte> GetStartBytes(DpiConfigId previousId) {
			if(IsNextInstance(previousId)) {
				//If this is a sequential set of data with the previous attribute just
				//start reading right away
				return new List<byte>();
			} else {
				//if this is not a sequential set of data it needs to start with a class id
				//and attribute id to signal where the following data is for.
				List<byte> startBytes = new List<byte>(12);
				// The default id (0-0-0) stands for "no previous section", so the first section of
				// a download gets no leading terminator byte.
				if(!previousId.Equals(new DpiConfigId())) {
					//we want to put the end of the previous data first so if this is not a boundry
					//put a zero to end the previous section
					startBytes.Add(0);
				}
				// The header is 4 bytes: class, instance, then attribute. With the optional
				// terminator a new section begins with at most 5 bytes, which is within the
				// initial capacity of 12.
				startBytes.Add(ClassNumber);
				// BitConverter uses machine byte order, which is little-endian on the platforms
				// .NET Framework runs on, so instance 0x0102 is sent as 02 01.
				startBytes.AddRange(BitConverter.GetBytes(InstanceNumber));
				startBytes.Add(AttributeNumber);
				return startBytes;
			}
		}

		/// <summary>
		/// Gets the string representation of this configuration
		/// </summary>
		public override string ToString() {
			return String.Format("{0}-{1}-{2}", ClassNumber, InstanceNumber, AttributeNumber);
		}
	}
}
