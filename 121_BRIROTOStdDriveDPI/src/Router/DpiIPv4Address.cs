/*
 * Represents DPI router node addresses as either a four-byte IPv4 address or a single byte, behind
 * one abstract base. The static Create methods ask DpiAddressInterpreter which kind a descriptor
 * and data size describe, then build the matching subclass from raw bytes or from
 * DpiNetworkNodeAddressDefinitionData. Raw bytes hold the IPv4 octets in reverse order, while
 * definition data and ToString use the natural order. Equality in the base means Compare returns
 * zero.
 */
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;
using System;

namespace BRIROTO.StdDrive.DPI.Router
{
    public abstract class DpiRouterNodeAddress : BaseMultiTypeValue<DpiRouterNodeAddress>
    {
        /// <summary>
        /// The address kind is passed to the base constructor as a uint base type and cast back
        /// here.
        /// </summary>
        public DpiNodeAddressType AddressType { get { return (DpiNodeAddressType)CurrentBaseType; } }
        /// <summary>
        /// The caller or factory supplies this byte count; DpiIPv4Address includes it in equality
        /// and hashing.
        /// </summary>
        public byte DataSize { get; protected set; }
        public abstract byte[] GetBytesToWrite();

        internal DpiRouterNodeAddress(DpiNodeAddressType addressType, byte dataSize)
            : base((uint)addressType)
        {
            DataSize = dataSize;
        }

        protected override bool Equal(DpiRouterNodeAddress other)
        {
            return Compare(other) == 0;
        }

        /// <summary>
        /// Builds an address from raw bytes starting at startIndex; any other type the interpreter
        /// returns, including Invalid, throws ArgumentException.
        /// </summary>
        public static DpiRouterNodeAddress Create(byte[] data, int startIndex, DpiNetworkDescriptorOptions descriptor, byte dataSize)
        {
            switch (DpiAddressInterpreter.AddressType(descriptor, dataSize))
            {
            case DpiNodeAddressType.IPv4Address:
                return new DpiIPv4Address(data, startIndex, descriptor, dataSize);
            case DpiNodeAddressType.SingleByteAddress:
                return new SingleByteAddress(data, startIndex, descriptor, dataSize);
            default:
                throw new ArgumentException("Descriptor has incorrect data type.  It should at least be \"Invalid\"");
            }
        }

        /// <summary>
        /// Uses the same dispatch as the raw-byte factory but builds from stored definition data,
        /// so no byte order reversal applies.
        /// </summary>
        internal static DpiRouterNodeAddress Create(DpiNetworkNodeAddressDefinitionData loadObject,
                                    DpiNetworkDescriptorOptions descriptor, byte dataSize)
        {
            switch (DpiAddressInterpreter.AddressType(descriptor, dataSize))
            {
            case DpiNodeAddressType.IPv4Address:
                return new DpiIPv4Address(loadObject,dataSize);
            case DpiNodeAddressType.SingleByteAddress:
                return new SingleByteAddress(loadObject,dataSize);
            default:
                throw new ArgumentException("Descriptor has incorrect data type.  It should at least be \"Invalid\"");
            }
        }

        internal abstract DpiNetworkNodeAddressDefinitionData GetDefinitionData();
        
    }

    public class DpiIPv4Address : DpiRouterNodeAddress, IComparable
    {
        public byte IPAddressByte0 { get; set; }
        public byte IPAddressByte1 { get; set; }
        public byte IPAddressByte2 { get; set; }
        public byte IPAddressByte3 { get; set; }

        public DpiIPv4Address(byte ip0, byte ip1, byte ip2, byte ip3, byte dataSize)
            : base(DpiNodeAddressType.IPv4Address, dataSize)
        {
            IPAddressByte0 = ip0;
            IPAddressByte1 = ip1;
            IPAddressByte2 = ip2;
            IPAddressByte3 = ip3; 
        }

        public DpiIPv4Address(byte[] data, int startIndex, DpiNetworkDescriptorOptions descriptor, byte dataSize)
            : base(DpiNodeAddressType.IPv4Address, dataSize)
        {
            // At least four bytes must follow startIndex: with a six-byte array, startIndex 2
            // passes and 3 throws.
            if( data.Length < startIndex + 4 )
            {
                throw new Exception("Not enough address data");
            }
            IPAddressByte3 = data[startIndex];
            IPAddressByte2 = data[startIndex + 1];
            IPAddressByte1 = data[startIndex + 2];
            IPAddressByte0 = data[startIndex + 3];
        }


        internal DpiIPv4Address(DpiNetworkNodeAddressDefinitionData loadObject, byte dataSize)
            :base(DpiNodeAddressType.IPv4Address, dataSize)
        {
            IPAddressByte0 = loadObject.Address0;
            IPAddressByte1 = loadObject.Address1;
            IPAddressByte2 = loadObject.Address2;
            IPAddressByte3 = loadObject.Address3; 
        }


        public override byte[] GetBytesToWrite()
        {
            // Emits the same reversed order that the raw-byte constructor reads, so those bytes
            // read back give the same four octets.
            return new byte[] { IPAddressByte3, IPAddressByte2, IPAddressByte1, IPAddressByte0 };
        }



        internal override DpiNetworkNodeAddressDefinitionData GetDefinitionData()
        {
            // Definition data keeps the natural order, with Address0 holding IPAddressByte0.
            return new DpiNetworkNodeAddressDefinitionData
            {
                Address0 = IPAddressByte0,
                Address1 = IPAddressByte1,
                Address2 = IPAddressByte2,
                Address3 = IPAddressByte3,
            };
        }

        /// <summary>
        /// Gives equality only, not ordering: it returns 0 when all four bytes and DataSize match,
        /// and -1 otherwise.
        /// </summary>
        protected override int Compare(DpiRouterNodeAddress other)
        {
            // The cast yields null for any other address type; that case is checked with IsNull
            // and returns 0.
            DpiIPv4Address o = other as DpiIPv4Address;
            if (o.IsNull())
            {
                return 0;
            }
            if(IPAddressByte0 == o.IPAddressByte0
                && IPAddressByte1 == o.IPAddressByte1
                && IPAddressByte2 == o.IPAddressByte2
                && IPAddressByte3 == o.IPAddressByte3
                && DataSize == o.DataSize
                )
            {
                return 0;
            }
            return -1;
        }
        public override int GetHashCode()
        {
            // Hashes the same five fields that Compare checks, so addresses that compare equal
            // hash alike.
            return IntHashAlgorithm.GetHashCode(new byte[] { IPAddressByte0, IPAddressByte1, IPAddressByte2, IPAddressByte3, DataSize });
        }
        public override string ToString()
        {
            return IPAddressByte0.ToString() + "." + IPAddressByte1.ToString() + "." + IPAddressByte2.ToString() + "." + IPAddressByte3.ToString();
        }
        /// <summary>
        /// Formatted output and parsing from text are not supported for IPv4 addresses and throw
        /// NotSupportedException.
        /// </summary>
        public override string ToString(string format, IFormatProvider formatProvider)
        {
            throw new NotSupportedException();
        }
        public override ResultInfo TryCreateFromString(string value, IFormatProvider formatProvider, out DpiRouterNodeAddress result)
        {
            throw new NotSupportedException();
        }
        public override ResultInfo TryCreateFromString(string value, out DpiRouterNodeAddress result)
        {
            throw new NotSupportedException();
        }
    }
}
