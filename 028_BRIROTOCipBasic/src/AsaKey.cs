/*
 * Identifies a device by vendor, product type, product code, major revision and minor revision,
 * held as a value type. Equality, hashing and ordering all use those five fields, and ordering
 * takes them in that order. The String property gives a fixed-width hex form of the same fields.
 */
using System;
using System.Diagnostics;
using ElnoVan;

namespace BRIROTO.Cip.Basic
{
    /// <summary>
    /// The default value has all five fields zero. No member other than the constructor assigns the
    /// fields, so a key keeps its values once built.
    /// </summary>
    public struct AsaKey : IEquatable<AsaKey>, IComparable, IComparable<AsaKey>
    {
        private ushort m_Vendor;
        private ushort m_ProductType;
        private ushort m_ProductCode;
        private byte m_MajorRev;
        private byte m_MinorRev;

        /// <summary>
        /// Minor revision defaults to 0, so AsaKey(1, 12, 42, 3) equals AsaKey(1, 12, 42, 3, 0).
        /// </summary>
        public AsaKey(ushort vendor, ushort productType, ushort productCode, byte majorRev)
            : this(vendor, productType, productCode, majorRev, 0)
        {

        }

        public AsaKey(ushort vendor, ushort productType, ushort productCode, byte majorRev, byte minorRev)
        {
            m_Vendor = vendor;
            m_ProductType = productType;
            m_ProductCode = productCode;
            m_MajorRev = majorRev;
            m_MinorRev = minorRev;
        }

        public ushort Vendor
        {
            [DebuggerStepThrough]
            get { return m_Vendor; }
        }

        public ushort ProductType
        {
            [DebuggerStepThrough]
            get { return m_ProductType; }
        }

        public ushort ProductCode
        {
            [DebuggerStepThrough]
            get { return m_ProductCode; }
        }

        public byte MajorRevision
        {
            [DebuggerStepThrough]
            get { return m_MajorRev; }
        }

        public byte MinorRevision
        {
            [DebuggerStepThrough]
            get { return m_MinorRev; }
        }

        /// <summary>
        /// Vendor, type and code take four hex digits each and the revisions two each, giving 16
        /// characters. Vendor 1, type 0x0C, code 0x2A, major 3 and minor 1 give "0001000C002A0301".
        /// </summary>
        public string String
        {
            [DebuggerStepThrough]
            get
            {
                return string.Format("{0:X4}{1:X4}{2:X4}{3:X2}{4:X2}", m_Vendor, m_ProductType, m_ProductCode, m_MajorRev, m_MinorRev);
            }
        }

        /// <summary>
        /// All five fields feed the hash, so keys that match field by field hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return IntHashAlgorithm.GetHashCode(new int[] { m_Vendor, m_ProductType, m_ProductCode, m_MajorRev, m_MinorRev });
        }

        public override bool Equals(object obj)
        {
            if (!(obj is AsaKey))
            {
                return(false);
            }
            AsaKey other = (AsaKey) obj;
            return(Equals(other));
        }

        public static bool operator ==(AsaKey key1, AsaKey key2)
        {
            if (ReferenceEquals(key1, key2))
            {
                return(true);
            }
            if (((object)key1 == null) || ((object)key2 == null))
            {
                return(false);
            }
            // Keys are equal only when all five fields match.
            return((key1.m_Vendor == key2.m_Vendor) &&
                   (key1.m_ProductType == key2.m_ProductType) &&
                   (key1.m_ProductCode == key2.m_ProductCode) &&
                   (key1.m_MajorRev == key2.m_MajorRev) &&
                   (key1.m_MinorRev == key2.m_MinorRev));
        }

        public static bool operator !=(AsaKey key1, AsaKey key2)
        {
            return(!(key1 == key2));
        }

        public bool Equals(AsaKey other)
        {
            if (other.IsNull())
            {
                return(false);
            }
            return((this.m_Vendor == other.m_Vendor) &&
                   (this.m_ProductType == other.m_ProductType) &&
				   (this.m_ProductCode == other.m_ProductCode) &&
				   (this.m_MajorRev == other.m_MajorRev) &&
				   (this.m_MinorRev == other.m_MinorRev));
        }

		/// <summary>
		/// Any object that is not an AsaKey, null included, returns -1, so this key sorts ahead of
		/// it.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj is AsaKey == false)
				return (-1);

			AsaKey o2 = (AsaKey)obj;
			return CompareTo(o2);
		}

		public int CompareTo(AsaKey other)
		{
			if (other.IsNull())
				return (-1);
			// The ushort and byte fields are promoted to int before subtracting, so each
			// difference fits without overflow. The raw difference is returned rather than reduced
			// to its sign: vendor 5 against vendor 3 gives 2. Product type is compared only when
			// the vendors tie.
			int r = this.m_Vendor - other.m_Vendor;
			if (r != 0)
				return r;
			r = this.m_ProductType - other.m_ProductType;
			if (r != 0)
				return r;
			r = this.m_ProductCode - other.m_ProductCode;
			if (r != 0)
				return r;
			r = this.m_MajorRev - other.m_MajorRev;
			if (r != 0)
				return r;
			// Minor revision is the last tiebreaker, so a result of 0 means all five fields match.
			r = this.m_MinorRev - other.m_MinorRev;
			return r;
		}
    }
}
