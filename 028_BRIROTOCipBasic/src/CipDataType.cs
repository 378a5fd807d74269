namespace BRIROTO.Cip.Basic
{
    /// <summary>
    /// Legacy type codes, numbered from 1 in a different order from CipDataType, so a code must
    /// never be cast from one enum to the other; convert by name.
    /// </summary>
    public enum CipOldDataType : byte
    {
        WORD = 0x01,
        UINT = 0x02,
        INT = 0x03,
        BOOL = 0x04,
        SINT = 0x05,
        DINT = 0x06,
        LINT = 0x07,
        USINT = 0x08,
        UDINT = 0x09,
        ULINT = 0x0A,
        REAL = 0x0B,
        LREAL = 0x0C,
        ITIME = 0x0D,
        TIME = 0x0E,
        FTIME = 0x0F,
        LTIME = 0x10,
        DATE = 0x11,
        TIME_OF_DAY = 0x12,
        DATE_AND_TIME = 0x13,
        STRING = 0x14,
        STRING2 = 0x15,
        STRINGN = 0x16,
        SHORT_STRING = 0x17,
        BYTE = 0x18,
        DWORD = 0x19,
        LWORD = 0x1A,
        /// <summary>
        /// Shares 0x1A with LWORD, so converting 0x1A to a name may give either; use it only as an
        /// upper bound for range checks.
        /// </summary>
        MAX_VALUE = 0x1A   // the last valid value in this enum  
    }

    /// <summary>
    /// CipDataType maps to ODVA pub 21 spec Volume 1 ed 3.14 realease 1 dec 2005 table 4.1 p.178
    /// using that intdex in this case.
    /// </summary>
    public enum CipDataType : byte
    {
        /// <summary>
        /// Current codes run from 0xC1 to 0xDE with no gaps, so a range check suffices to validate
        /// a raw byte.
        /// </summary>
        BOOL = 0xC1,
        SINT = 0xC2,
        INT = 0xC3,
        DINT = 0xC4,
        LINT = 0xC5,
        USINT = 0xC6,
        UINT = 0xC7,
        UDINT = 0xC8,
        ULINT = 0xC9,
        REAL = 0xCA,
        LREAL = 0xCB,
        STIME = 0xCC,
        DATE = 0xCD,
        TIME_OF_DAY = 0xCE,
        DATE_AND_TIME = 0xCF,  // officially TIME
        STRING = 0xD0,
        BYTE = 0xD1,
        WORD = 0xD2,
        DWORD = 0xD3,
        LWORD = 0xD4,
        STRING2 = 0xD5,
        FTIME = 0xD6,
        LTIME = 0xD7,
        ITIME = 0xD8,   // a short time with 1/1000 resolution
        STRINGN = 0xD9, // N stands for 'N-byte per char string'
        SHORT_STRING = 0xDA, // char conunt is 1 byte instead of 2 as in c3
        TIME = 0xDB,  // time in micro seconds count
        /// <summary>
        /// EPATH, ENGUNIT and STRINGI have no legacy code, so conversion toward CipOldDataType must
        /// handle them separately.
        /// </summary>
        EPATH = 0xDC,  // A CIP EPATH
        ENGUNIT = 0xDD, // an engineerinhg unit. EPATH sub type
        STRINGI = 0xDE,   // four letter encoding
    }
}
