/*
 * A mutable four-byte IPv4 address with value equality, ordering and dotted-decimal text.
 * CompareTo compares the bytes in order from 0 to 3, so byte 0 is the most significant. Equality
 * and the hash both use all four bytes, and operator == deals with null operands before calling
 * Equals. TryParse accepts only four dot-separated plain decimal fields from 0 to 255 and gives
 * null on any failure. The bytes have public setters, so an address already used as a hash key
 * must not be changed.
 */
using System;
using ElnoVan;
using System.Globalization;

namespace BRIROTO.BasicObjects
{
    public class IPv4Address : IComparable, IFormattable, IEquatable<IPv4Address>
    {
        /// <summary>
        /// Byte 0 is the leftmost field of the dotted form and the most significant one in
        /// CompareTo.
        /// </summary>
        public byte IPAddressByte0 { get; set; }
        public byte IPAddressByte1 { get; set; }
        public byte IPAddressByte2 { get; set; }
        public byte IPAddressByte3 { get; set; }

        /// <summary>
        /// Gives 0.0.0.0.
        /// </summary>
        public IPv4Address()
        {
            IPAddressByte0 = 0;
            IPAddressByte1 = 0;
            IPAddressByte2 = 0;
            IPAddressByte3 = 0;
        }

        public IPv4Address(byte ip0, byte ip1, byte ip2, byte ip3)
        {
            IPAddressByte0 = ip0;
            IPAddressByte1 = ip1;
            IPAddressByte2 = ip2;
            IPAddressByte3 = ip3;
        }

        public int CompareTo(object obj)
        {
            // Null sorts before any address, so comparing against null returns 1.
            if (obj.IsNull())
            {
                return 1;
            }

            IPv4Address other = obj as IPv4Address;
            // A non-null object of another type becomes null through as and throws here.
            if (other.IsNull())
            {
                throw new ArgumentException("Object being compared to is not an IPv4Address", "obj");
            }

            int result;
            result = IPAddressByte0.CompareTo(other.IPAddressByte0);
            if (result == 0)
            {
                result = IPAddressByte1.CompareTo(other.IPAddressByte1);
                if (result == 0)
                {
                    result = IPAddressByte2.CompareTo(other.IPAddressByte2);
                    if (result == 0)
                    {
                        result = IPAddressByte3.CompareTo(other.IPAddressByte3);
                    }
                }
            }
            return result;
        }

        public override int GetHashCode()
        {
            // Hashes all four bytes, the same fields that Equals compares.
            return IntHashAlgorithm.GetHashCode(new byte[] { IPAddressByte0, IPAddressByte1, IPAddressByte2, IPAddressByte3 });
        }

        public override bool Equals(object obj)
        {
            // Objects that are not an IPv4Address become null and compare unequal.
            return Equals(obj as IPv4Address);
        }

        public bool Equals(IPv4Address other)
        {
            if (other.IsNull()) return false;
            else return (IPAddressByte0 == other.IPAddressByte0 &&
                         IPAddressByte1 == other.IPAddressByte1 &&
                         IPAddressByte2 == other.IPAddressByte2 &&
                         IPAddressByte3 == other.IPAddressByte3);

        }

        public static bool operator ==(IPv4Address addr1, IPv4Address addr2)
        {
            // Two nulls are equal, and a null on the left alone is unequal; a null on the right is
            // handled by Equals, which returns false.
            if (addr1.IsNull())
            {
                return addr2.IsNull();
            }

            return addr1.Equals(addr2);
        }

        public static bool operator !=(IPv4Address addr1, IPv4Address addr2)
        {
            return !(addr1 == addr2);
        }

        public override string ToString()
        {
            // The invariant culture keeps the digits plain whatever the current culture is, for
            // example 192.168.0.1.
            return string.Format("{0}.{1}.{2}.{3}",
                     (IPAddressByte0).ToString(CultureInfo.InvariantCulture),
                     (IPAddressByte1).ToString(CultureInfo.InvariantCulture),
                     (IPAddressByte2).ToString(CultureInfo.InvariantCulture),
                     (IPAddressByte3).ToString(CultureInfo.InvariantCulture));
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // format and formatProvider are ignored, and the dotted form is always returned.
            return ToString();
        }

        public static bool TryParse(string strValue, out IPv4Address address)
        {
            // Set to null first, so every false return leaves address null.
            address = null;

            if (string.IsNullOrEmpty(strValue))
            {
                return false;
            }

            // Exactly four parts are required. 1.2.3 and 1.2.3.4.5 fail, and so does 1.2.3.4. with
            // a trailing dot, which gives an empty fifth part.
            var split = strValue.Split('.');
            if (split.Length != 4)
            {
                return false;
            }

            // Filled in field by field; on any failure the partly filled object is dropped.
            address = new IPv4Address(0, 0, 0, 0);
            byte temp;

            // NumberStyles.None allows digits only, so signs, spaces and hex fail, and the byte
            // range rejects 256 and above; 01 parses as 1.
            if (!byte.TryParse(split[0], System.Globalization.NumberStyles.None, CultureInfo.InvariantCulture, out temp))
            {
                address = null;
                return false;
            }
            else
            {
                address.IPAddressByte0 = temp;
            }

            if (!byte.TryParse(split[1], System.Globalization.NumberStyles.None, CultureInfo.InvariantCulture, out temp))
            {
                address = null;
                return false;
            }
            else
            {
                address.IPAddressByte1 = temp;
            }

            if (!byte.TryParse(split[2], System.Globalization.NumberStyles.None, CultureInfo.InvariantCulture, out temp))
            {
                address = null;
                return false;
            }
            else
            {
                address.IPAddressByte2 = temp;
            }

            if (!byte.TryParse(split[3], System.Globalization.NumberStyles.None, CultureInfo.InvariantCulture, out temp))
            {
                address = null;
                return false;
            }
            else
            {
                address.IPAddressByte3 = temp;
            }

            return true;
        }

        [Obsolete("Use TryParse(string strValue, out IPv4Address address)", false)]
        public static bool TryParse(string strValue, IFormatProvider formatProvider, out IPv4Address address)
        {
            // The provider is ignored, and parsing always uses the invariant culture.
            return TryParse(strValue, out address); 
        }
    }
}
