/*
 * Base class for store sections: a header store plus a UTC time stamp that the section pushes down
 * to its header. Equality is defined by runtime type and header, with == and Equals(object) both
 * routed to the virtual Equals(MelvizaStoreSection) that subclasses extend.
 */
using System;
using System.Collections.Concurrent;

namespace BRIROTO.DataModel.Storage
{
    using ElnoVan;

    public abstract class MelvizaStoreSection : IEquatable<MelvizaStoreSection>
    {
        /// <summary>
        /// Starts at the section's creation time and is copied onto any header assigned later.
        /// </summary>
        private DateTime m_utcTimeStamp = DateTime.UtcNow;
        private MelvizaStore m_header;
        public virtual MelvizaStore Header
        {
            get
            {
                return m_header;
            }
            set
            {
                // A new header takes the section's time stamp, so header and section agree from
                // the start.
                m_header = value;
                if (value.IsNotNull())
                    m_header.UtcTimeStamp = UtcTimeStamp;
            }
        }
        public virtual DateTime UtcTimeStamp { get { return m_utcTimeStamp; } set{ m_utcTimeStamp = value; if(m_header.IsNotNull()) m_header.UtcTimeStamp = value;} }
        /// <summary>
        /// Checks same reference and nulls before calling Equals, so a null on either side never
        /// reaches an instance call.
        /// </summary>
        public static bool operator ==(MelvizaStoreSection first, MelvizaStoreSection second)
        {
            if (RefEqualityExtensions.RefEquals(first,second))
                return true;
            if (first.IsNull() || second.IsNull())
                return false;
            return first.Equals(second);
        }
        public static bool operator !=(MelvizaStoreSection first, MelvizaStoreSection second)
        {
            return !(first == second);
        }

        /// <summary>
        /// Sealed so that every equality check goes through Equals(MelvizaStoreSection). An object of
        /// another type becomes null and compares unequal.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return Equals(obj as MelvizaStoreSection);
        }

        /// <summary>
        /// A null header hashes to 0, matching Equals, where two sections with null headers are
        /// equal.
        /// </summary>
        public override int GetHashCode()
        {
            if (Header.IsNull())
                return 0;
            return Header.GetHashCode();
        }

        public virtual bool Equals(MelvizaStoreSection other)
        {
            if (other.IsNull())
                return false;
            if (RefEqualityExtensions.RefEquals(this, other))
                return true;
            // Requires the exact same runtime type, which lets subclasses cast other without
            // checking.
            if (GetType() != other.GetType())
                return false;
            if (Header.IsNull())
                return other.Header.IsNull();
            return Header.Equals(other.Header);
        }
    }
}
