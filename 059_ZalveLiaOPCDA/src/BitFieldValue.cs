using System;
using System.Text;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Used to store and read variable WireValues from a Bit Field variable
    /// </summary>
    class BitFieldValue
    {
        /// <summary>
        /// The stored bytes are in the machine's native order, so bit positions count from the low
        /// byte only on a little-endian host.
        /// </summary>
        private byte [] varValue;

        /// <summary>
        /// Gets or sets the value for a byte.
        /// </summary>
        public byte ValueByte
        {
            get
            {
                // ToChar reads two bytes, so the stored array must hold at least two bytes; the
                // cast then keeps only the low byte.
                return ((byte)BitConverter.ToChar(varValue, 0));
            }
            set
            {
                // A byte is widened to a 16-bit value, so bits 8 to 15 exist but are always zero.
                varValue = BitConverter.GetBytes(value);
            }
        }
        /// <summary>
        /// Gets or sets the value for a signed byte.
        /// </summary>
        public sbyte ValueSbyte
        {
            get
            {
                return ((sbyte)BitConverter.ToChar(varValue, 0));
            }
            set
            {
                // A negative sbyte is sign-extended, so -1 stores 0xFFFF and bits 8 to 15 read as
                // set.
                varValue = BitConverter.GetBytes(value);
            }
        }
        /// <summary>
        /// Gets or sets the value for an Int16.
        /// </summary>
        public Int16 ValueInt16
        {
            get
            {
                return BitConverter.ToInt16(varValue, 0);
            }
            set
            {
                varValue = BitConverter.GetBytes(value);
            }
        }
        /// <summary>
        /// Gets or sets the value for a UInt16.
        /// </summary>
        public UInt16 ValueUInt16
        {
            get
            {
                return BitConverter.ToUInt16(varValue, 0);
            }
            set
            {
                varValue = BitConverter.GetBytes(value);
            }
        }
        /// <summary>
        /// Gets or sets the value for an Int32.
        /// </summary>
        public Int32 ValueInt32
        {
            get
            {
                return BitConverter.ToInt32(varValue, 0);
            }
            set
            {
                varValue = BitConverter.GetBytes(value);
            }
        }
        /// <summary>
        /// Gets or sets the value for a UInt32.
        /// </summary>
        public UInt32 ValueUInt32
        {
            get
            {
                return BitConverter.ToUInt32(varValue, 0);
            }
            set
            {
                varValue = BitConverter.GetBytes(value);
            }
        }
        /// <summary>
        /// Gets or sets the value for an Int64.
        /// </summary>
        public Int64 ValueInt64
        {
            get
            {
                return BitConverter.ToInt64(varValue, 0);
            }
            set
            {
                varValue = BitConverter.GetBytes(value);
            }
        }
       /// <summary>
        /// Gets or sets the value for an UInt64.
        /// </summary>
        public UInt64 ValueUInt64
        {
            get
            {
                return BitConverter.ToUInt64(varValue, 0);
            }
            set
            {
                varValue = BitConverter.GetBytes(value);
            }
        }

        /// <summary>
        /// Constructor from a byte.
        /// </summary>
        /// <param name="theValue">The byte to store.</param>
        public BitFieldValue(byte theValue)
        {
            // Stored as two bytes so that ValueByte and the other 16-bit getters can read it back.
            varValue = BitConverter.GetBytes(theValue);
        }
        /// <summary>
        /// Constructor from a signed byte.
        /// </summary>
        /// <param name="theValue">The signed byte to store.</param>
        public BitFieldValue(sbyte theValue)
        {
            varValue = BitConverter.GetBytes(theValue);
        }
        /// <summary>
        /// Constructor from an 16 bit signed integer.
        /// </summary>
        /// <param name="theValue">The 16 bit signed integer to store.</param>
        public BitFieldValue(Int16 theValue)
        {
            varValue = BitConverter.GetBytes(theValue);
        }
        /// <summary>
        /// Constructor from an 16 bit unsigned integer.
        /// </summary>
        /// <param name="theValue">The 16 bit unsigned integer to store.</param>
        public BitFieldValue(UInt16 theValue)
        {
            varValue = BitConverter.GetBytes(theValue);
        }
        /// <summary>
        /// Constructor from an 32 bit signed integer.
        /// </summary>
        /// <param name="theValue">The 32 bit signed integer to store.</param>
        public BitFieldValue(Int32 theValue)
        {
            varValue = BitConverter.GetBytes(theValue);
        }
        /// <summary>
        /// Constructor from an 32 bit unsigned integer.
        /// </summary>
        /// <param name="theValue">The 32 bit unsigned integer to store.</param>
        public BitFieldValue(UInt32 theValue)
        {
            varValue = BitConverter.GetBytes(theValue);
        }
        /// <summary>
        /// Constructor from an 64 bit signed integer.
        /// </summary>
        /// <param name="theValue">The 64 bit signed integer to store.</param>
        public BitFieldValue(Int64 theValue)
        {
            varValue = BitConverter.GetBytes(theValue);
        }
        /// <summary>
        /// Constructor from an 64 bit unsigned integer.
        /// </summary>
        /// <param name="theValue">The 64 bit unsigned integer to store.</param>
        public BitFieldValue(UInt64 theValue)
        {
            varValue = BitConverter.GetBytes(theValue);
        }
        /// <summary>
        /// Reads one bit from the stored value.
        /// </summary>
        /// <param name="theBitPosition">Position of the bit to read.</param>
        /// <returns> State of Bit.</returns>
        public bool ReadBit (byte theBitPosition)
        {
            // Positions past the end of the stored value read as false rather than throwing.
            bool IsSet = false;
            byte ByteMask;
            // Detect where the bit is.
            byte theValueByte = (byte) (theBitPosition / 8);
            // Get the bit position inside this byte.
            byte thePosition = (byte) (theBitPosition % 8);
           // byte shifted by the required bits.    
            ByteMask = ((byte) (1 << thePosition));
            // Positions beyond the stored width are ignored; a 16-bit value accepts 0 to 15.
            if (theValueByte < varValue.Length)
            {
                // Check If IsSet bit is set.
                IsSet = ((varValue[theValueByte] & ByteMask) != 0);
            }
            return IsSet;
        }

        /// <summary>
        /// Writes on bit into the stored value at the desired position.
        /// </summary>
        /// <param name="theBitPosition"> Position like in ZalveLia bitfield. </param>
        /// <param name="theBitValue">The state to give the bit.</param>
        public void WriteBit (byte theBitPosition, bool theBitValue)
        {
            byte ByteMask, ComplementedByteMask;

            // Detect where the bit is.
            byte theValueByte = (byte) (theBitPosition / 8);
            // Get the bit position inside this byte.
            byte thePosition = (byte) (theBitPosition % 8);
           // byte shifted by the required bits.    
            ByteMask = ((byte) (1 << thePosition));

            // Writes past the stored width are dropped silently and leave the value unchanged.
            if (theValueByte < varValue.Length)
            {
                // if bit is False
                if (!theBitValue)
                {   // Reset this bit
                    // Example: mask 0x20 becomes 0xDF, which clears only that bit.
                    ComplementedByteMask = (byte)~ByteMask;
                    varValue[theValueByte] &= ComplementedByteMask;
                }
                else
                {   // Set this bit
                    varValue[theValueByte] |= ByteMask;
                }
            }

        }


    }
}
