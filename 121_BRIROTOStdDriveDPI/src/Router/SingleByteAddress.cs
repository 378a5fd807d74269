/*
 * Implements a node address that is a single byte, built from a value, raw data or definition
 * data, or parsed from text. Compare orders it against other single-byte addresses by value and
 * treats an Invalid address as zero; base equality follows Compare, and hashing uses only Value.
 */
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Properties;
using System;
using System.Globalization;

namespace BRIROTO.StdDrive.DPI.Router
{
    public class SingleByteAddress : DpiRouterNodeAddress
    {
        public byte Value { get; private set; }
        /// <summary>
        /// The public constructor fixes DataSize at 1; the internal constructors take it from the
        /// caller.
        /// </summary>
        public SingleByteAddress(byte value)
            : base(DpiNodeAddressType.SingleByteAddress, 1)
        {
            Value = value;
        }

        internal SingleByteAddress(byte[] data, int startIndex, DpiNetworkDescriptorOptions descriptor, byte dataSize)
            : base(DpiNodeAddressType.SingleByteAddress, dataSize)
        {
            // Only the byte at startIndex is read; an index outside the array throws
            // IndexOutOfRangeException.
            Value = data[startIndex];
        }
        internal SingleByteAddress(DpiNetworkNodeAddressDefinitionData loadObject, byte dataSize)
            : base(DpiNodeAddressType.SingleByteAddress, dataSize)
        {
            // Only Address0 of the definition data is used.
            Value = loadObject.Address0;            
        }


        public override byte[] GetBytesToWrite()
        {
            return new byte[] { Value};
        }


        internal override DpiNetworkNodeAddressDefinitionData GetDefinitionData()
        {
            return new DpiNetworkNodeAddressDefinitionData
            {
                Address0 = Value,
            };
        }


        /// <summary>
        /// DataSize is not compared, so two addresses holding 5 are equal whatever their sizes.
        /// </summary>
        protected override int Compare(DpiRouterNodeAddress other)
        {
            switch (other.AddressType)
            {
            case DpiNodeAddressType.Invalid:
                // An Invalid address counts as 0: a Value of 0 compares equal, and any other value
                // compares greater.
                return Value.CompareTo(0);
            case DpiNodeAddressType.SingleByteAddress:
                return this.Value.CompareTo((other as SingleByteAddress).Value);
            case DpiNodeAddressType.IPv4Address:
            default:
                // IPv4 and any other type compare as less.
                return -1;
            }

        }
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
        public override string ToString()
        {
            return Value.ToString();
        }
        public override string ToString(string format, IFormatProvider formatProvider)
        {
            return Value.ToString(format, formatProvider);
        }
        public override ResultInfo TryCreateFromString(string value, IFormatProvider formatProvider, out DpiRouterNodeAddress result)
        {
            // The result is preset so the out value is non-null even when parsing fails.
            result = new SingleByteAddress(0);
            byte conv;
            // byte.TryParse rejects text that is not an integer from 0 to 255, such as "300" or
            // "1.5", and the NotInteger error is returned.
            if (false == byte.TryParse(value, NumberStyles.Integer, formatProvider, out conv))
            {
                ResultInfoErrorText errorText = new ResultInfoErrorText(Resources.UnableToParse, String.Format(Resources.NotInteger));
                return new ResultInfo(errorText);
            }
            result = new SingleByteAddress(conv);
            return ResultInfo.GetSuccessResult();
            
        }

        public override ResultInfo TryCreateFromString(string value, out DpiRouterNodeAddress result)
        {
            result = new SingleByteAddress(0);
            byte conv;
            // Parses the same way, but with default number styles and the current culture.
            if (false == byte.TryParse(value, out conv))
            {
                ResultInfoErrorText errorText = new ResultInfoErrorText(Resources.UnableToParse, String.Format(Resources.NotInteger));
                return new ResultInfo(errorText);
            }
            result = new SingleByteAddress(conv);
            return ResultInfo.GetSuccessResult();
            
        }
    }
}
