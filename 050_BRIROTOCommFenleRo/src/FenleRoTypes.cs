using System;
using BRIROTO.BasicObjects;

namespace BRIROTO.Comm.FenleRo
{
    /// <summary>
    /// Return codes of the DTL functions.
    /// </summary>
    public enum FenleRoError : uint
    {
        DTL_SUCCESS = 0,
    }

    /// <summary>
    /// A failure reported by the FenleRo driver itself, with its DTL code.
    /// </summary>
    public class FenleRoResultInfo : ResultInfo
    {
        public FenleRoResultInfo(uint errorCode, ResultInfoErrorText errorMessage)
            : base(false, errorMessage)
        {
            ErrorCode = errorCode;
        }

        public uint ErrorCode { get; private set; }
    }

    /// <summary>
    /// The FenleRo driver could not be started.
    /// </summary>
    [Serializable]
    public class CommException : Exception
    {
        public CommException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// PCCC command codes (CMD byte).
    /// </summary>
    public enum PcccCommandValues : byte
    {
        ProtectedTypedLogicalReadWithThreeAddressFields = 0x0F,
    }

    /// <summary>
    /// CIP service codes.
    /// </summary>
    public enum CipServices : byte
    {
        GetAttributeSingle = 0x0E,
    }

    /// <summary>
    /// CIP object classes.
    /// </summary>
    public enum MainClasses : uint
    {
        Identity = 0x01,
    }

    /// <summary>
    /// Attributes of the CIP Identity object.
    /// </summary>
    public enum IdentityAttributes : uint
    {
        VendorId = 1,
    }
}
